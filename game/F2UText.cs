/*
 * Builds a quad mesh for a string: each character the font has a glyph for gets four vertices,
 * UVs, colors and two triangles, with an optional shadow copy of every quad stored first. Changing
 * text, font or layout settings calls UpdateText, which splits the text into lines (wrapping at
 * spaces for NewLine overflow), places each line by the anchor inside the _size box, writes the
 * arrays into the mesh and then calls UpdateColors. UpdateColors applies the color or gradient,
 * hides or fades quads against the box edges for FadeOut and Clamp, and then recolors the shadow
 * half. Fonts come from the font manager and are reference counted: a newly assigned font gains a
 * reference and the font it replaces loses one.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[ExecuteInEditMode]
[RequireComponent( typeof(MeshFilter) )]
[RequireComponent( typeof(MeshRenderer) )]
public class F2UText : F2UAnimatedObject, IObjectReference, IF2UStylizedObject
{
	/// <summary>
	/// NewLine is applied while splitting lines in CalculateTextLinesRecursively; FadeOut and Clamp
	/// only change vertex alpha in UpdateColors; None leaves every quad as laid out, even outside
	/// _size.
	/// </summary>
	public enum OverflowType
	{
		None,
		FadeOut,
		NewLine,
		Clamp
	}
	
	/// <summary>
	/// Default shadow shift in local units, added after the shadow quad has been scaled by
	/// _shadowScale.
	/// </summary>
	private static readonly Vector2 DEFAULT_SHADOW_OFFSET = new Vector2( 0.01f, -0.01f );
	private static readonly Vector2 DEFAULT_SHADOW_SCALE = Vector2.one;
	
	public const string DEFAULT_TEXT = "Text";
	
	public const char NEW_LINE_CHAR = '\n';
	public const char TAB_CHAR = '\t';
	public const char SPACE_CHAR = ' ';
	public const char RETURN_CHAR = '\r';
	public const char UNKNOWN_CHAR = '?';
	public const int DEFAULT_DYNAMIC_FONT_SIZE = 30;
	
	/// <summary>
	/// A non-empty key makes RefreshLocalizedText call the style sheet manager's ApplyStyle on this
	/// text.
	/// </summary>
	[SerializeField] private string _styleKey = string.Empty;
	[SerializeField] private F2UFont.FontType _fontType;
	/// <summary>
	/// Used by LoadFont for bitmap fonts together with _fontMaterial; the Font setter writes the
	/// loaded font's asset and material back unless that font is localized.
	/// </summary>
	[SerializeField] private TextAsset _fontTextAsset;
	[SerializeField] private Material _fontMaterial;
	[SerializeField] private Font _dynamicFont;
	[SerializeField] private int _dynamicFontSize = DEFAULT_DYNAMIC_FONT_SIZE;
	[SerializeField] private FontStyle _dynamicFontStyle;
	/// <summary>
	/// Added to every character advance, while _lineSpacing is added to lineHeight between lines;
	/// their setters do not rebuild.
	/// </summary>
	[SerializeField] private float _letterSpacing;
	[SerializeField] private float _lineSpacing;
	[SerializeField] private bool _useColorGradient;
	[SerializeField] private bool _applyShadow;
	[SerializeField] private bool _kerning;
	[SerializeField] private OverflowType _overflowType = OverflowType.None;
	[Multiline] [SerializeField] private string _text = DEFAULT_TEXT;
	[SerializeField] private Color _color = DEFAULT_SPRITE_COLOR;
	[SerializeField] private Color _bottomGradientColor = DEFAULT_SPRITE_COLOR;
	[SerializeField] private Color _shadowColor = DEFAULT_SPRITE_COLOR;
	[SerializeField] private Vector2 _shadowOffset = DEFAULT_SHADOW_OFFSET;
	[SerializeField] private Vector2 _shadowScale = DEFAULT_SHADOW_SCALE;
	[SerializeField] private TextAnchor _anchor = TextAnchor.MiddleCenter;
	/// <summary>
	/// Layout box centered on the transform; anchoring, wrap width, clamping, fading, gizmos and
	/// hit testing all measure against it.
	/// </summary>
	[SerializeField] private Vector2 _size = new Vector2( 0.5f, 0.2f );
	/// <summary>
	/// Width of the fade zone across both sides; each side gets half, so the default 0.2 fades over
	/// 0.1 inside each edge.
	/// </summary>
	[SerializeField] private float _fadeOutOverflowOffset = 0.2f;
	
	private F2UFont _font;
	/// <summary>
	/// Rebuilt by UpdateText and sized for every character of _text (twice when shadowed), so slots
	/// of characters that are not drawn stay zero and their triangles all point at vertex 0,
	/// covering no area.
	/// </summary>
	private Vector3[] _vertices;
	private Vector2[] _uvs;
	private Color[] _colors;
	private int[] _triangles;
	
	private Mesh _mesh;
	private MeshFilter _meshFilter;
	private MeshRenderer _meshRenderer;
	
	/// <summary>
	/// Each quad has four corners and two triangles of three indices each.
	/// </summary>
	private int VERTICES_PER_CHAR = 4;
	private int TRIANGLES_PER_CHAR = 6;
	/// <summary>
	/// Shared list refilled by GetTextLines; TextLines exposes this same list, so its contents
	/// change on every rebuild.
	/// </summary>
	private List<string> _textLines = new List<string>();
	/// <summary>
	/// Indices into _text where word wrap starts a new line; filled only during
	/// CalculateTextLinesRecursively and emptied by CalculateTextLines.
	/// </summary>
	private List<int> _newLineIndexes = new List<int>();
	/// <summary>
	/// Copy of the serialized _text taken in Initialize; RefreshLocalizedText restores Text from it
	/// before localizing.
	/// </summary>
	private string _unlocalizedText;
	
	/// <summary>
	/// Filled by UpdateText only while _saveCharInformation is set: a leading entry with index -1
	/// at the block anchor, then one entry per glyph, newline and tab, in text order.
	/// </summary>
	private List<F2UTextChar> _charsInformation = new List<F2UTextChar>();
	private bool _saveCharInformation;
	
	#region Public Propterties
	
	public TextAsset FontTextAsset 
	{
		get { return _fontTextAsset; }
		set 
		{ 
			if(_fontTextAsset != value)
			{
				_fontTextAsset = value;
				LoadFont();			
			}
		}
	}
	
	public Font DynamicFont
	{
		get { return _dynamicFont; } 
		set 
		{ 
			if(_dynamicFont != value)
			{
				_dynamicFont = value;
				LoadFont();
			}
		}
	}
	
	public F2UFont Font
	{
		get 
		{ 
			return _font; 
		}
		
		set
		{ 
			// The old font is unhooked and released before the new one is hooked and referenced,
			// so this text holds at most one font reference, which Uninitialize releases.
			if( _font != value )
			{
				if( _font != null )
				{
					_font.OnDynamicFontRebuilt -= OnDynamicFontRebuilt;
					_font.RemoveReference();
				}
				
				_font = value;
				
				if( _font != null )
				{
					_font.OnDynamicFontRebuilt += OnDynamicFontRebuilt;
					
					// Copying the font's asset and material back keeps the serialized fields
					// matching what was loaded, so a later LoadFont resolves the same font;
					// localized fonts leave the fields untouched.
					if(!_font.IsLocalized)
					{
						if(_font.Type == F2UFont.FontType.BitmapFont)
						{
							_fontTextAsset = _font.textAsset;
						}
						
						_fontMaterial = _font.SourceMaterial;
					}
					 
					// Reads _meshRenderer, so the setter works only after Initialize has fetched
					// the components.
					_meshRenderer.sharedMaterial = _font.Material;
					// DontSave keeps the shared font material out of scene and asset saves.
					_meshRenderer.sharedMaterial.hideFlags = HideFlags.DontSave;
					_font.AddReference();
					UpdateText();
				}
			}
		}
	}
	
	public string Text
	{
		get { return _text; }
		set 
		{
			if( _text != value )
			{
				_text = value;
				UpdateText();
			}
		}
	}
	
	public override Color Color
	{
		get { return _color; }
		set
		{
			if( _color != value )
			{
				_color = value;
				UpdateColors();
				
				if( _isUpdateHierarchyColorEnabled )
				{
					F2UUIUtils.UpdateHierarchyAttributeChangedRecursively( transform, F2UUIUtils.HierarchyAttribute.Color );
				}
			}
		}
	}
	
	public Color BottomColor
	{
		get { return _bottomGradientColor; }
		set
		{
			// Only vertex colors change, so this recolors without rebuilding geometry.
			_bottomGradientColor = value; UpdateColors();
		}
	}
	
	public bool UseBottomColorGradient
	{
		get { return _useColorGradient; }
		set
		{
			_useColorGradient = value; UpdateColors(); 
		}
	}
	
	public TextAnchor Anchor
	{
		get { return _anchor; }
		set 
		{
			_anchor = value; 
			UpdateText();
		}
	}
	
	public bool Kerning
	{
		get { return _kerning; }
		set
		{
			_kerning = value; 
			UpdateText();
		}
	}
	
	/// <summary>
	/// Takes effect on the next UpdateText; nothing is rebuilt here, and the same holds for
	/// LineSpacing, Overflow and Size.
	/// </summary>
	public float LetterSpacing
	{ set { _letterSpacing = value; } }
	
	public float LineSpacing
	{ set { _lineSpacing = value; } }
	
	public OverflowType Overflow
	{
		get { return _overflowType; }
		set { _overflowType = value; }
	}
	
	public Vector2 Size
	{
		get { return _size; }
		set { _size = value; }
	}
	
	
	public string StyleKey
	{
		get { return _styleKey; }
		set { _styleKey = value; }
	}
	
	public List<string> TextLines
	{ get { return _textLines; } }
	
	public int DynamicFontSize 
	{
		get { return _dynamicFontSize; }
		set
		{
			if(_dynamicFontSize != value)
			{
				_dynamicFontSize = value; 
				UpdateText();
			}
		}
	}
	
	public FontStyle DynamicFontStyle
	{
		get { return _dynamicFontStyle; }
		set
		{
			if(_dynamicFontStyle != value)
			{
				_dynamicFontStyle = value;
				UpdateText();
			}
		}
	}

	public bool ApplyShadow
	{
		get { return _applyShadow; }
		set
		{
			_applyShadow = value; 
			UpdateText();
		}
	}

	public Vector2 ShadowOffset
	{
		get { return _shadowOffset; }
		set
		{
			if(_shadowOffset != value)
			{
				_shadowOffset = value; 
				UpdateText();
			}
		}
	}

	public Vector2 ShadowScale
	{
		get { return _shadowScale; }
		set
		{
			if(_shadowScale != value)
			{
				_shadowScale = value; 
				UpdateText();
			}
		}
	}

	public Color ShadowColor
	{
		get { return _shadowColor; }
		set
		{
			if(_shadowColor != value)
			{
				_shadowColor = value; 
				UpdateText();
			}
		}
	}

	public F2UFont.FontType FontType
	{
		get { return _fontType; }
		set { _fontType = value; }
	}

	public bool SaveCharInformation
	{
		// Rebuilding here fills _charsInformation when enabled and leaves it empty when disabled,
		// since UpdateText clears it first.
		set { _saveCharInformation = value; UpdateText(); }
	}

	public List<F2UTextChar> CharsInformation
	{
		get { return _charsInformation; }
	}
	
	#endregion
	
	#region MonoBehaviour & DisplayObject Methods
	/// <summary>
	/// Components are fetched and the mesh attached before anything else because the Font setter
	/// and UpdateText write to them. While _font is null, the Text assignment inside
	/// RefreshLocalizedText builds nothing, and the mesh is first built when LoadFont assigns Font.
	/// </summary>
	protected override void Initialize()
	{
		base.Initialize();
		
		_mesh = new Mesh();
		_meshFilter = GetComponent<MeshFilter>();
		_meshRenderer = 
        GetComponent<MeshRenderer>();
		_meshRenderer.castShadows = false;
		_meshRenderer.receiveShadows = false;
		_meshFilter.mesh = _mesh;
		
		_unlocalizedText = _text;
		RefreshLocalizedText();

		LoadFont();
	}
	
	/// <summary>
	/// Text is reset to the unlocalized source first, so localization always starts from it rather
	/// than from an earlier translation; the Text setter rebuilds only when the string actually
	/// changes.
	/// </summary>
	public void RefreshLocalizedText()
	{
		Text = _unlocalizedText;
		
		F2ULocalizationManager.Instance.LocalizeF2UText( this );
		
		if ( _styleKey != string.Empty )
		{
			F2UStyleSheetManager.Instance.ApplyStyle( this );
		}
		
	}
	
	/// <summary>
	/// Bitmap fonts need a text asset and are looked up with the material; a failed lookup logs an
	/// error and keeps the current font. Dynamic fonts come from the Unity font; other types do
	/// nothing. Getting back the current font changes nothing, because the setter ignores equal
	/// values.
	/// </summary>
	public void LoadFont()
	{	
		switch( _fontType )
		{
			case F2UFont.FontType.BitmapFont:
				
				if( _fontTextAsset != null )
				{
					F2UFont font = F2UFontManager.Instance.GetFontFromFontAsset( _fontTextAsset, _fontMaterial );
					
					if( font != null )
					{
						Font = font;
					}
					else
					{
						F2ULogManager.F2ULog(	"Couldn't read font with binary asset = "  + _fontTextAsset.name + 
						                        " for Text at path = '" + F2UUIUtils.GetHierarchyPath( transform ) + "'", 
						                      F2ULogManager.Type.Error, gameObject );
					}
				}
				
			break;
				
			case F2UFont.FontType.DynamicFont:
				if( _dynamicFont != null )
				{
					Font = F2UFontManager.Instance.GetFontFromUnityFont( _dynamicFont );
				}
				break;
			
			default:
				break;
		}
		
		
	}
	
	/// <summary>
	/// Word wrap: each line is measured from its first glyph's left edge, and when a non-space
	/// glyph ends past _size.x after a space was seen on the line, that space's text index becomes
	/// a break and the whole text is split again. Example with advance 0.1, p0.x 0, p1.x 0.1 and
	/// _size.x 0.5: in "aaa bbb" the space at index 3 is noted, index 5 ends at 0.6, and splitting
	/// at 3 gives "aaa" and " bbb".
	/// </summary>
	private List<string> CalculateTextLinesRecursively()
	{
		List<string> textLines = GetTextLines();
		
		// Counts characters across all lines; this equals the index into _text because
		// GetTextLines keeps every character.
		int totalIndex = 0;
		for (int i = 0; i < textLines.Count; i++)
		{
			string textLine = textLines[i];
			
			Vector2 lineXAnchorPosition = CalculateAnchor( textLine );
			
			float startX = 0f;
			float cursorX = 0f;
			bool isFirstChar = true;
			int lastWordIndex = 0;
			
			for( int j = 0; j < textLine.Length; j++ )
			{
				char character = textLine[ j ];
				F2UFontChar fontChar = _font.GetFontChar( character );
				
				if( fontChar != null )
				{
					float x0 = lineXAnchorPosition.x + cursorX + fontChar.p0.x;
					float x1 = lineXAnchorPosition.x + cursorX + fontChar.p1.x;
					
					switch( _overflowType )
					{
						case OverflowType.NewLine:
							if( isFirstChar )
							{
								startX = x0;
								isFirstChar = false;
							}
							else
							{
								if( character == SPACE_CHAR )
								{
									lastWordIndex = totalIndex;
								}
								
								float lineSize = x1 - startX;
								
								// The Contains check skips a space already used as a break; a
								// space that starts a line is taken as its first glyph and never
								// becomes a break.
								if( lastWordIndex != 0 && lineSize > _size.x && !_newLineIndexes.Contains( lastWordIndex ) && character != SPACE_CHAR )
								{
									_newLineIndexes.Add( lastWordIndex );
									// This pass is abandoned: the nested call splits again with
									// the new break, adding at most one more break per level, and
									// its result is returned up the chain.
									return CalculateTextLines();
								}
							}
						break;
					}
					
					// Characters without a glyph add no advance but still count toward totalIndex.
					cursorX += GetCharacterAdvance( fontChar, character, textLine, j );
				}
				
				totalIndex++;
			}
		}
		
		return textLines;
	}

	/// <summary>
	/// Clearing after the recursion means breaks never carry into the next rebuild, which derives
	/// them again from the current width; the returned list is the shared _textLines.
	/// </summary>
	private List<string> CalculateTextLines()
	{
		List<string> textLines =  CalculateTextLinesRecursively();
		_newLineIndexes.Clear();
		return textLines;
	}

	public void UpdateText()
	{
		if( _isInitialized && _font != null )
		{
			// Text, size and style go to the font's UpdateDynamicFont; the appended space is the
			// character the tab branch below looks up.
			_font.UpdateDynamicFont( _text + SPACE_CHAR, _dynamicFontSize, _dynamicFontStyle );
			
			_charsInformation.Clear();
			
			// Shadow quads take the first _text.Length slots and normal quads the next
			// _text.Length; for example "Hi" with a shadow gives 2*2*4 = 16 vertices and 24
			// triangle indices.
			Int32 shadowMultiplier = _applyShadow ? 2 : 1;
			
			_vertices = new Vector3[_text.Length * shadowMultiplier * VERTICES_PER_CHAR];
			_uvs = new Vector2[_text.Length * shadowMultiplier * VERTICES_PER_CHAR];
			_colors = new Color[_text.Length * shadowMultiplier * VERTICES_PER_CHAR];
			_triangles = new int[_text.Length * shadowMultiplier * TRIANGLES_PER_CHAR];
			
			List<string> textLines = CalculateTextLines();
			// The block anchor gives the vertical start for all lines; each line then takes its
			// own horizontal start from its own width.
			Vector2 anchor = CalculateAnchor( textLines );
			
			float cursorY = 0f;
			int totalIndex = 0;
			
			if(_saveCharInformation)
			{
				Vector2 newLineStartingPosition = new Vector2( anchor.x, anchor.y );
				// This leading entry marks the block's start; UpdateColors adds one to its indices
				// to step past it.
				F2UTextChar firstCharInformation = new F2UTextChar( -1, -1, -1, newLineStartingPosition, newLineStartingPosition );
				_charsInformation.Add( firstCharInformation );
			}
			
			for( int i = 0; i < textLines.Count; i++ )
			{
				string textLine = textLines[i];
				
				Vector2 lineXAnchorPosition = CalculateAnchor( textLine );
				float cursorX = 0f;
				
				for( int j = 0; j < textLine.Length; j++ )
				{
					char currentChar = textLine[j];
					F2UFontChar fontChar = _font.GetFontChar( currentChar );
					
					if( fontChar != null )
					{
						if( _applyShadow )
						{
							// The shadow quad is written into slot totalIndex; the normal call
							// below shifts itself by _text.Length.
							UpdateVerticesForChar( fontChar, i, totalIndex, cursorX, cursorY, anchor, lineXAnchorPosition, true );
						}
						
						UpdateVerticesForChar( fontChar, i, totalIndex, cursorX, cursorY, anchor, lineXAnchorPosition );
						
						cursorX += GetCharacterAdvance( fontChar, currentChar, textLine, j );
					}
					else if(currentChar == NEW_LINE_CHAR)
					{
						// A newline without a glyph records a zero-width entry reaching from the
						// line's current y up by one line height plus spacing.
						if(_saveCharInformation)
						{
							Vector2 char0 = new Vector2( lineXAnchorPosition.x, anchor.y + cursorY + ( _font.lineHeight + _lineSpacing) );
							Vector2 char1 = new Vector2( lineXAnchorPosition.x, anchor.y + cursorY );
							F2UTextChar newLineInformation = new F2UTextChar( _charsInformation.Count, i, totalIndex, char0, char1 );
							_charsInformation.Add( newLineInformation );
						}
					}
					else if(currentChar == TAB_CHAR)
					{
						// A tab advances three space advances (0.05 each gives 0.15) and writes no
						// quad, so its slot stays empty.
						float startPosition = cursorX;
						fontChar = _font.GetFontChar( SPACE_CHAR );
						cursorX += GetCharacterAdvance( fontChar, SPACE_CHAR, textLine, j ) * 3f;
						
						if(_saveCharInformation)
						{
							Vector2 char0 = new Vector2( lineXAnchorPosition.x + startPosition + fontChar.p0.x, anchor.y + cursorY + ( _font.lineHeight + _lineSpacing) );
							Vector2 char1 = new Vector2( lineXAnchorPosition.x + cursorX + fontChar.p1.x, anchor.y + cursorY );
							F2UTextChar spaceInformation = new F2UTextChar( _charsInformation.Count, i, totalIndex, char0, char1 );
							_charsInformation.Add( spaceInformation );
						}
					}
					else if(currentChar != NEW_LINE_CHAR && currentChar != RETURN_CHAR)
					{
						// Any other character without a glyph, except '\r', is skipped with a
						// warning but still uses up its slot.
						F2ULogManager.F2ULog(	"Skipping character '" + currentChar + 
						                      "' at text index = " + j + " at line :" +
						                      i + " because it does not exist in the font = " + _font.Name, 
						                      F2ULogManager.Type.Warning, gameObject );
					}
					
					totalIndex++;
				}
				
				// Lines run downward: each line moves cursorY by -(lineHeight + lineSpacing).
				cursorY -= ( _font.lineHeight + _lineSpacing);
			}
			
			// Clearing before assigning lets the vertex count change without the old triangle
			// indices pointing past the new vertices.
			_mesh.Clear();
			_mesh.vertices = _vertices;
			_mesh.uv = _uvs;
			_mesh.triangles = _triangles;
			
			// Colors come last because UpdateColors reads the new _vertices and _charsInformation.
			UpdateColors();
			
			_mesh.RecalculateBounds();
		}
	}
	
	/// <summary>
	/// Corners are vertex 0 (x0,y0), 1 (x1,y0), 2 (x0,y1) and 3 (x1,y1). For a shadow, the whole
	/// position, anchor included, is multiplied by _shadowScale about the local origin and then
	/// offset; a scale of 2 moves a glyph at x 0.1 to 0.2 before the offset is added.
	/// </summary>
	private void UpdateVerticesForChar( F2UFontChar fontChar,
										Int32 line, Int32 currentCharIndex, float cursorX, float cursorY,
									    Vector2 yAnchorPosition, Vector2 lineXAnchorPosition,
										bool isShadowChar = false)
	{
		Vector3 shadowOffset = isShadowChar ? new Vector3( _shadowOffset.x, _shadowOffset.y, 0f ) : Vector3.zero; 
		Vector2 shadowScale = isShadowChar ?_shadowScale : Vector2.one;
		
		if( _applyShadow && !isShadowChar )
		{
			// Normal quads follow the shadow quads: with a text length of 5, character 2 goes to
			// slot 7.
			currentCharIndex += _text.Length;
		}
		
		float x0 = (lineXAnchorPosition.x + cursorX + fontChar.p0.x) * shadowScale.x;
		float y0 = (yAnchorPosition.y + cursorY + fontChar.p0.y) * shadowScale.y;
		float x1 = (lineXAnchorPosition.x + cursorX + fontChar.p1.x) * shadowScale.x;
		float y1 = (yAnchorPosition.y + cursorY + fontChar.p1.y) * shadowScale.y;
		
		_vertices[currentCharIndex * VERTICES_PER_CHAR] 	   = new Vector3( x0, y0,  0f) + shadowOffset;						
		_vertices[currentCharIndex * VERTICES_PER_CHAR + 1]    = new Vector3( x1, y0,  0f) + shadowOffset;
		_vertices[currentCharIndex * VERTICES_PER_CHAR + 2]    = new Vector3( x0, y1,  0f) + shadowOffset;
		_vertices[currentCharIndex * VERTICES_PER_CHAR + 3]    = new Vector3( x1, y1,  0f) + shadowOffset;
		
		// For a flipped glyph, moving from vertex 0 to 1 changes v and moving from 0 to 2 changes
		// u, the reverse of the normal mapping.
		if( fontChar.isFlipped )
		{
			_uvs[currentCharIndex * VERTICES_PER_CHAR]        = new Vector2( fontChar.uv1.x, fontChar.uv1.y );
			_uvs[currentCharIndex * VERTICES_PER_CHAR + 1]    = new Vector2( fontChar.uv1.x, fontChar.uv0.y );
			_uvs[currentCharIndex * VERTICES_PER_CHAR + 2]    = new Vector2( fontChar.uv0.x, fontChar.uv1.y );
			_uvs[currentCharIndex * VERTICES_PER_CHAR + 3]    = new Vector2( fontChar.uv0.x, fontChar.uv0.y );
		}
		else
		{
			_uvs[currentCharIndex * VERTICES_PER_CHAR]        = new Vector2( fontChar.uv0.x, fontChar.uv0.y );
			_uvs[currentCharIndex * VERTICES_PER_CHAR + 1]    = new Vector2( fontChar.uv1.x, fontChar.uv0.y );
			_uvs[currentCharIndex * VERTICES_PER_CHAR + 2]    = new Vector2( fontChar.uv0.x, fontChar.uv1.y );
			_uvs[currentCharIndex * VERTICES_PER_CHAR + 3]    = new Vector2( fontChar.uv1.x, fontChar.uv1.y );
		}
		
		
		// The two triangles share the diagonal from vertex 0 to vertex 3.
		_triangles[currentCharIndex * TRIANGLES_PER_CHAR]     = currentCharIndex * VERTICES_PER_CHAR;						//_vtx[0]
		_triangles[currentCharIndex * TRIANGLES_PER_CHAR + 1] = currentCharIndex * VERTICES_PER_CHAR + 1;					//_vtx[1]  
		_triangles[currentCharIndex * TRIANGLES_PER_CHAR + 2] = currentCharIndex * VERTICES_PER_CHAR + 3;					//_vtx[3]
		_triangles[currentCharIndex * TRIANGLES_PER_CHAR + 3] = currentCharIndex * VERTICES_PER_CHAR + 2;					//_vtx[2]
		_triangles[currentCharIndex * TRIANGLES_PER_CHAR + 4] = currentCharIndex * VERTICES_PER_CHAR;						//_vtx[0]
		_triangles[currentCharIndex * TRIANGLES_PER_CHAR + 5] = currentCharIndex * VERTICES_PER_CHAR + 3;					//_vtx[3]
		
		
		if(! isShadowChar && _saveCharInformation)
		{
			// Undoes the shadow shift so characterIndex indexes _text again.
			int characterIndex = _applyShadow ? currentCharIndex - _text.Length : currentCharIndex;
			
			// A space's right edge becomes its left edge plus its advance, so the saved span
			// covers the whole gap; passing an empty string means no kerning is added.
			if(_text[characterIndex] == SPACE_CHAR)
			{
				x1 = x0 + GetCharacterAdvance( fontChar, _text[ characterIndex ], string.Empty, characterIndex );
			}
			
			// Saved points sit at the line's y (anchor plus cursor), not at the glyph's own
			// vertical bounds.
			Vector2 char0 = new Vector2( x0, yAnchorPosition.y + cursorY );
			Vector2 char1 = new Vector2( x1, yAnchorPosition.y + cursorY );
			
			F2UTextChar charInformation = new F2UTextChar( _charsInformation.Count,
			                                               line, characterIndex,
			                                               char0, char1 );
			_charsInformation.Add( charInformation );
		}
	}
	
	/// <summary>
	/// Kerning applies only to bitmap fonts and only when a next character exists on the same line;
	/// for example xAdvance 0.1, letter spacing 0.01 and a pair value of -0.02 give 0.09.
	/// </summary>
	private float GetCharacterAdvance( F2UFontChar fontChar, char character, string textLine, int characterIndex )
	{
		float advance = fontChar.xAdvance + _letterSpacing;
		
		if( _kerning && _font.Type == F2UFont.FontType.BitmapFont)
		{	
			int nextCharacterIndex = characterIndex + 1;
			
			if( textLine.Length > nextCharacterIndex && _font.kerning.ContainsKey( character ) )
			{
				char nextCharacter = textLine[ nextCharacterIndex ];
				
				if( _font.kerning[ character ].ContainsKey( nextCharacter ) )
				{
					float kerningOffset = _font.kerning[ character ][ nextCharacter ];
					advance += kerningOffset;
				}
			}
		}
		
		return advance;
	}
	
	/// <summary>
	/// Vertices 0 and 1 get the main color; vertices 2 and 3 get _bottomGradientColor when the
	/// gradient is on, and the main color otherwise. Nothing happens before the first rebuild,
	/// while _colors is null. For FadeOut and Clamp every branch sets all four alphas, so values
	/// never carry over from one quad to the next.
	/// </summary>
	public void UpdateColors()
	{
		if( _colors != null )
		{
			Color topLeft = GetColor();
			Color bottomLeft = _bottomGradientColor;

			Color topRight = topLeft;
			Color bottomRight = topLeft;
			
			Color topLeftWhenGradient = _useColorGradient ? bottomLeft : topLeft;
			Color bottomLeftWhenGradient = topLeftWhenGradient;
			
			Color bottomRightWhenGradient = topLeftWhenGradient;
			
			// Box edges in local space: _size (0.5, 0.2) gives x from -0.25 to 0.25 and y from
			// -0.1 to 0.1.
			float eX = _size.x / 2f;
			float sX = -_size.x / 2f;
			
			float eY = _size.y / 2f;
			float sY = -_size.y / 2f;
			
			float gradientTransitionX = _fadeOutOverflowOffset / 2f;
			
			//Make all chars visible before updating
			if(_saveCharInformation)
			{
				for( int i = 0; i < _charsInformation.Count; i++ )
				{
					_charsInformation[i].isRendered = true;
				}
			}
			
			// One quad per step, covering the shadow and normal halves alike.
			for( int i = 0; i < _colors.Length; i+= VERTICES_PER_CHAR )
			{
				switch(_overflowType)
				{
					case OverflowType.FadeOut:
					case OverflowType.Clamp:
						Vector3 char0 = _vertices[i];
						Vector3 char1 = _vertices[i + 3];
					
						int charIndex = i/ VERTICES_PER_CHAR;
					
						// In the second half, the normal quads after the shadows, the index is shifted
						// down by the text length, so both copies look up the same character entry.
						if(i >= _colors.Length / 2 && _applyShadow)
						{
							charIndex -= _text.Length;
						}
						
						// The +1 steps past the leading entry and lines up with this character's
						// entry as long as every earlier character added one; with no saved
						// entries this gives -1, which is read only inside the save branches.
						charIndex = Mathf.Min( charIndex + 1, _charsInformation.Count - 1 );
						
						bool hideAllChar = false;

						
						float charCenterX = Mathf.Lerp(char0.x, char1.x, 0.5f);
						float charCenterY = Mathf.Lerp (char1.y, char0.y, 0.5f);
						
						if(_saveCharInformation)
						{
							if(charIndex > 0)
							{
								// After the +1, charIndex - 1 is this quad's own position in
								// _text, so the check is on the quad's own character.
								char lastChar = _text[charIndex - 1];
								bool isLastCharSpaceOrReturn = lastChar == SPACE_CHAR || lastChar == TAB_CHAR || lastChar == NEW_LINE_CHAR;
								if(isLastCharSpaceOrReturn)
								{
									// The saved points replace the quad corners, which for spaces
									// span the full advance; the quad is hidden if either point
									// lies below sY.
									F2UTextChar charInformation = _charsInformation[charIndex];
									char0 = charInformation.p0;
									char1 = charInformation.p1;
									
									hideAllChar = char1.y < sY || char0.y < sY;
								}
							}
						}
						
						// A quad whose center lies outside the box becomes fully transparent on
						// all four vertices, for both Clamp and FadeOut.
						if(charCenterX > eX || charCenterX < sX || charCenterY > eY || charCenterY < sY || hideAllChar)
						{
							bottomRightWhenGradient.a = bottomLeftWhenGradient.a = bottomRight.a = topRight.a = 0f;
							
							if(_saveCharInformation)
							{
								_charsInformation[ charIndex ].isRendered = false;
								
							}	
						}
						else
						{						
						// Fading happens only on sides the anchor lets text run over: right for
						// left and center anchors, left for right and center anchors.
						if(_overflowType == OverflowType.FadeOut && (ShouldOverflowToRight() && char1.x > eX - gradientTransitionX || ShouldOverflowToLeft() && char0.x < sX + gradientTransitionX) )
							{
								switch(_overflowType)
								{
									case OverflowType.FadeOut:
									
										// Abs mirrors the left side onto the right so one formula
										// serves both. With eX 0.25 and a transition of 0.1, an
										// edge at 0.2 or -0.2 gives 1 - 0.05/0.1 = 0.5, half
										// alpha; an edge at 0.15 or closer to the center gives 0
										// or less, clamped to full alpha.
										float fixedCharX0 = Mathf.Abs( char0.x );
										float fixedCharX1 = Mathf.Abs ( char1.x );
										
										float offsetValue0 = 1f - (eX - fixedCharX0) / gradientTransitionX;
										float offsetValue1 = 1f - (eX - fixedCharX1) / gradientTransitionX;
										
										float alphaValueAtEndX0 = Mathf.Lerp( topLeft.a, 0f, Mathf.Max( offsetValue0, 0f ) );
										float alphaValueAtEndX1 = Mathf.Lerp( topLeftWhenGradient.a, 0f, Mathf.Max( offsetValue1, 0f ) );
										
										// Vertices 0 and 2 take the alpha at x0 and vertices 1 and
										// 3 the alpha at x1, so the fade runs across the glyph.
										bottomLeftWhenGradient.a = topRight.a = alphaValueAtEndX0;
										
										bottomRightWhenGradient.a = bottomRight.a = alphaValueAtEndX1;
	
									break;
									
									default:
										
									break;
								}
							}
							else
							{
								// Inside the box and outside the fade zone: restores the alphas an
								// earlier quad may have lowered.
								bottomRight.a = topRight.a = topLeft.a;
								bottomRightWhenGradient.a = bottomLeftWhenGradient.a = topLeftWhenGradient.a;
							}
						
						}
						
					break;
					
					
					default:
						
						
					break;
					
				}
				
				_colors[i] = topRight;
				_colors[i+1] = bottomRight;
				_colors[i+2] = bottomLeftWhenGradient;
				_colors[i+3] = bottomRightWhenGradient;
			}
			
			_mesh.colors = _colors;
		}
		
		// Runs after the main pass so the shadow half keeps its hiding: only vertices already
		// fully transparent stay transparent.
		if(_applyShadow && _colors != null)
		{
			UpdateShadowColors();
		}
	}
	
	private void UpdateShadowColors()
	{
		// The first half of the array holds the shadow quads.
		int shadowColorsEnd = _colors.Length / 2;
		
		for( int i = 0; i < shadowColorsEnd; i+= VERTICES_PER_CHAR )
		{			
			// Any vertex not fully hidden takes _shadowColor outright, alpha included, so a fade
			// is not carried over to the shadow.
			if(_colors[i].a != 0f) _colors[i] = _shadowColor;
			if(_colors[i + 1].a != 0f) _colors[i + 1] = _shadowColor;
			if(_colors[i + 2].a != 0f) _colors[i + 2] = _shadowColor;
			if(_colors[i + 3].a != 0f) _colors[i + 3] = _shadowColor;
		}
		
		_mesh.colors = _colors;
	}
	
	#endregion
	
	#region Align
	
	private bool ShouldOverflowToLeft()
	{
		return _anchor == TextAnchor.LowerRight || _anchor == TextAnchor.MiddleRight || _anchor == TextAnchor.UpperRight
			|| _anchor == TextAnchor.LowerCenter || _anchor == TextAnchor.MiddleCenter || _anchor == TextAnchor.UpperCenter;
	}
	
	private bool ShouldOverflowToRight()
	{
		return _anchor == TextAnchor.LowerLeft || _anchor == TextAnchor.MiddleLeft || _anchor == TextAnchor.UpperLeft
			|| _anchor == TextAnchor.LowerCenter || _anchor == TextAnchor.MiddleCenter || _anchor == TextAnchor.UpperCenter;
	}
	
	private Vector2 CalculateAnchor( string textLine )
	{
		Vector2 renderTextSize = CalculateSize( textLine );
		return CalculateAnchor( renderTextSize );
	}
	
	private Vector2 CalculateAnchor( List<string> textLines )
	{
		Vector2 renderTextSize = CalculateSize( textLines );
		return CalculateAnchor( renderTextSize );
	}
	
	/// <summary>
	/// X example with _size.x 0.5 and a line width of 0.3: left gives -0.25, center -0.15, right
	/// -0.05, so the line ends at 0.25. Y starts at the top edge for upper anchors, at half the
	/// rendered block height for middle anchors, and one line height above the bottom edge for
	/// lower anchors.
	/// </summary>
	private Vector2 CalculateAnchor( Vector2 renderTextSize )
	{
		float yHalfTotal = _size.y / 2f;
		float yHalfRender = renderTextSize.y / 2f;
		float yHalfFont = -(_size.y / 2f) + _font.lineHeight;
		
		float xHalfLine = -( renderTextSize.x / 2f );
		
		float xMin = -_size.x / 2f;
		float xMax = _size.x / 2f - renderTextSize.x;
		
		Vector2 anchorPosition = Vector2.zero;
		
		switch( _anchor )
		{
		case TextAnchor.UpperLeft:
			anchorPosition.x = xMin;
			anchorPosition.y = yHalfTotal;
			break;
			
		case TextAnchor.UpperCenter:
			anchorPosition.x = xHalfLine;
			anchorPosition.y = yHalfTotal;
			break;
			
		case TextAnchor.UpperRight:
			anchorPosition.x = xMax;
			anchorPosition.y = yHalfTotal;
			break;
			
		case TextAnchor.MiddleLeft:
			anchorPosition.x = xMin;
			anchorPosition.y = yHalfRender;
			break;
			
		case TextAnchor.MiddleCenter:
			anchorPosition.x = xHalfLine;
			anchorPosition.y = yHalfRender;
			break;
			
		case TextAnchor.MiddleRight:
			anchorPosition.x = xMax;
			anchorPosition.y = yHalfRender;
			break;
			
		case TextAnchor.LowerLeft:
			anchorPosition.x = xMin;
			anchorPosition.y = yHalfFont;
			break;
			
		case TextAnchor.LowerCenter:
			anchorPosition.x = xHalfLine;
			anchorPosition.y = yHalfFont;
			break;
			
		case TextAnchor.LowerRight:
			anchorPosition.x = xMax;
			anchorPosition.y = yHalfFont;
			break;
		}
		
		return anchorPosition;
	}
	
	#endregion
	
	#region Calculate Size
	
	/// <summary>
	/// The breaking character begins the next line instead of being dropped, so the lines together
	/// hold every character of _text in order; "ab\ncd" gives "ab" and "\ncd".
	/// </summary>
	private List<string> GetTextLines()
	{
		_textLines.Clear();
		
		if( _newLineIndexes.Count > 0 || _text.Contains( NEW_LINE_CHAR.ToString() ) )
		{
			string textLine = string.Empty;
			
			for (int i = 0; i < _text.Length; i++)
			{
				char currentCharacter = _text[i];
				
				if( currentCharacter == NEW_LINE_CHAR || _newLineIndexes.Contains( i ) )
				{
					_textLines.Add( textLine );
					textLine = string.Empty;
				}
				
				textLine += currentCharacter;
			}
			
			_textLines.Add( textLine );
		}
		else
		{
			_textLines.Add( _text );
		}
		
		return _textLines; 
	}
	
	/// <summary>
	/// Width is the widest line; height is lineHeight for the first line plus lineHeight +
	/// lineSpacing for each further line, so 3 lines with 0.1 and 0.02 give 0.34.
	/// </summary>
	private Vector2 CalculateSize( List<string> textLines )
	{
		float maxSizeWidth = 0f;
		float totalSizeHeight = 0f;
		int lineIndex = 0;
		
		for (int i = 0; i < textLines.Count; i++)
		{
			string textLine = textLines[i];
			Vector2 renderTextSize = CalculateSize( textLine );
			
			maxSizeWidth = Mathf.Max( maxSizeWidth, renderTextSize.x );
			totalSizeHeight += ( (lineIndex == 0) ? renderTextSize.y : _font.lineHeight + _lineSpacing );
			lineIndex++;
		}
		
		return new Vector2( maxSizeWidth, totalSizeHeight );
	}
	
	/// <summary>
	/// Width runs from the first glyph's left edge to the last glyph's right edge, and characters
	/// without a glyph are ignored; two glyphs with p0.x 0.01, p1.x 0.09 and advance 0.1 give 0.19
	/// - 0.01 = 0.18. Height is always one lineHeight.
	/// </summary>
	private Vector2 CalculateSize( string textLine )
	{
		float size = 0f;
		float startX = 0f;
		float endX = 0;
		float maxYBounds = 0f;
		bool isFirstChar = true;
		
		for (int j = 0; j < textLine.Length; j++)
		{
			char character = textLine[ j ];
			F2UFontChar fontChar = _font.GetFontChar( character );
			
			if( fontChar != null )
			{
				float yBounds = Mathf.Max( Mathf.Abs( fontChar.p1.y ), Mathf.Abs( fontChar.p0.y ) );
				
				if( isFirstChar )
				{
					startX = fontChar.p0.x;
					isFirstChar = false;
				}

				endX = size + fontChar.p1.x;
				maxYBounds = Mathf.Max( maxYBounds, yBounds );
				
				size += GetCharacterAdvance( fontChar, character, textLine, j );
			}
		}
		
		return new Vector2( endX - startX, _font.lineHeight );
	}
	
	/// <summary>
	/// UpdateText's own guard makes this do nothing until the component is initialized and has a
	/// font.
	/// </summary>
	void OnEnable()
	{
		UpdateText();
	}
	
	/// <summary>
	/// The yellow box's sides lie half the fade offset inside each white edge, matching where
	/// UpdateColors starts fading.
	/// </summary>
	void OnDrawGizmos()
	{
		Vector3 bounds = new Vector3( _size.x, _size.y, 0f );
		bounds.Scale( transform.lossyScale );
		
		Gizmos.color = Color.white;
		Gizmos.DrawWireCube( transform.position, bounds );
		
		Vector3 fadeoutGizmos = new Vector3( _size.x - _fadeOutOverflowOffset, _size.y, 0f );
		fadeoutGizmos.Scale( transform.lossyScale );
		
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube( transform.position, fadeoutGizmos );		
	}

	/// <summary>
	/// Releasing the font mirrors the Font setter; nulling _colors makes UpdateColors do nothing
	/// until the next rebuild.
	/// </summary>
	protected override void Uninitialize ()
	{
		base.Uninitialize();
		
		if( _font != null )
		{
			_font.OnDynamicFontRebuilt -= OnDynamicFontRebuilt;
			_font.RemoveReference();
			_font = null;
		}
		
		// The mesh made in Initialize goes with it; Initialize makes a new one.
		DestroyImmediate( _mesh );
		_mesh = null;
		_colors = null;
	}

	protected override void OnHierarchyColorChanged ()
	{
		base.OnHierarchyColorChanged();
		UpdateColors();
	}
	
	#endregion

	#region F2UStylizedObject implementation
	
	/// <summary>
	/// Each attribute falls back to the current value when the style tag lacks it; fields are
	/// written directly and nothing is rebuilt here.
	/// </summary>
	public void SetAttributesFromStyle(F2UXMLTag styleTag)
	{
		_letterSpacing = styleTag.GetFloatAttribute( XMLAttributeDefine.LETTER_SPACING, _letterSpacing );
		_lineSpacing = styleTag.GetFloatAttribute( XMLAttributeDefine.LINE_SPACING, _lineSpacing );
		_color = styleTag.GetColorAttribute( XMLAttributeDefine.COLOR, _color );
		_useColorGradient = styleTag.GetBoolAttribute( XMLAttributeDefine.USE_COLOR_GRADIENT, _useColorGradient );
		_bottomGradientColor = styleTag.GetColorAttribute( XMLAttributeDefine.BOTTOM_GRADIENT_COLOR, _bottomGradientColor );
		_anchor = (TextAnchor)styleTag.GetEnumAttribute( XMLAttributeDefine.ANCHOR, _anchor );
		_kerning = styleTag.GetBoolAttribute( XMLAttributeDefine.KERNING, _kerning );
		_size = styleTag.GetVectorAttribute(XMLAttributeDefine.SIZE, _size);
		_overflowType = (OverflowType)styleTag.GetEnumAttribute(XMLAttributeDefine.OVERFLOW_TYPE, _overflowType);
		_fadeOutOverflowOffset = styleTag.GetFloatAttribute(XMLAttributeDefine.FADE_OUT_OVERFLOW_OFFSET, _fadeOutOverflowOffset);
	}
	
	public Bounds GetWorldBounds()
	{
		// The _size box is scaled by the transform's lossy scale and centered on its position; as
		// an axis-aligned Bounds it ignores rotation.
		var bounds = new Vector3( _size.x, _size.y, Z );
		bounds.Scale( transform.lossyScale );	
		
		return new Bounds( transform.position, bounds );
	}
	
	public bool HitTest( Vector3 worldPosition )
	{
		var bounds = GetWorldBounds();
		// Moving the point's depth to the box center means only x and y decide the hit.
		worldPosition.z = bounds.center.z;
		return bounds.Contains( worldPosition );
	}
	
	#endregion
	
	/// <summary>
	/// Rebuilds the mesh whenever the subscribed font raises its rebuild event; the Font setter and
	/// Uninitialize manage the subscription.
	/// </summary>
	private void OnDynamicFontRebuilt( F2UFont sender )
	{
		UpdateText();
	}

		#region IObjectReference implementation
	/// <summary>
	/// Explicit interface member that forwards to the inherited Release.
	/// </summary>
	void IObjectReference.Release ()
	{
		Release();
	}
		#endregion
		
	#region IF2UStylizedObject implementation
		
	Transform IF2UStylizedObject.transform {
		get { return this.transform; }
	}
		
	#endregion
}
