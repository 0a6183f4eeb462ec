/*
 * Keeps the current language's text, texture, sound and font entries as maps of XML tags and turns
 * keys into localized values. The maps are loaded from f2u/localization/<language>/xmls. The
 * shared instance starts in the language last stored in PlayerPrefs, or otherwise the build's
 * default language. Setting CurrentLanguage reloads the four maps and stores the choice. It then
 * refreshes every F2UText and F2UBaseSprite in the scene and clears the sound manager's audio clip
 * cache. Lookups fall back to the key itself for texts and sounds, and to null paths for textures
 * and fonts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;


/// <summary>
/// Loads localization content.
/// </summary>
public sealed class F2ULocalizationManager
{
    /// <summary>
    /// PlayerPrefs key holding the last language passed to InitializeLocalization.
    /// </summary>
    private const string CURRENT_LANGUAGE_KEY = "CurrentLanguageKey";
    private string _currentLanguage;
    /// <summary>
    /// Optional; when set, each localized text goes through FixLocalizationText before it is
    /// returned or assigned.
    /// </summary>
    private IF2ULocalizationFixer _localizationFixer;
	
	private static F2ULocalizationManager _instance = null;
	
	// Texts
    private Dictionary<string, F2UXMLTag> _texts = new Dictionary<string, F2UXMLTag>();
    
    // Textures
    private Dictionary<string, F2UXMLTag> _textures = new Dictionary<string, F2UXMLTag>();
    
    // Sounds
    private Dictionary<string, F2UXMLTag> _sounds = new Dictionary<string, F2UXMLTag>();
	
	// Fonts
	private Dictionary<string, F2UXMLTag> _fonts = new Dictionary<string, F2UXMLTag>();

	public string CurrentLanguage
    {
        get { return _currentLanguage; }
        set
        {
            // InitializeLocalization returns early for an unchanged language, but the scene
            // refresh below still runs.
            InitializeLocalization(value);
            RefreshLocalization();
        }

    }

	public static F2ULocalizationManager Instance
	{
		get
		{
			if (_instance != null) return _instance;
			
			_instance = new F2ULocalizationManager();

			return _instance;
		}
	}

    public IF2ULocalizationFixer LocalizationFixer
    { 
        set
        {
            _localizationFixer = value;
        }

        get
        {
            return _localizationFixer;
        }
    }

	private F2ULocalizationManager()
    {
		Initialize();
	}

    private void Initialize()
    {
        // The build's default language is used only when no language was stored before.
        string lastLanguageUsed = PlayerPrefs.GetString(CURRENT_LANGUAGE_KEY, F2UBuildSettings.Instance.DefaultLanguage);
        
        // With neither a stored nor a default language, nothing loads and all four maps stay
        // empty, so every lookup returns its fallback.
        if(!string.IsNullOrEmpty(lastLanguageUsed))
        {
            InitializeLocalization(lastLanguageUsed);
        }
    }

    public void InitializeLocalization(string language)
    {
        // _currentLanguage starts null, so the first call with any non-null language loads the
        // maps; repeated calls with the same language do nothing.
        if (_currentLanguage == language)
        {
            return;
        }

        _currentLanguage = language;

        string xmlPath = "f2u/localization/" + language;
        // For language "en" this reads f2u/localization/en/xmls/texts.xml and keeps the children
        // of its Texts element.
        _texts = LoadLocalizationXML(xmlPath + "/xmls/texts", "Texts");
        _textures = LoadLocalizationXML(xmlPath + "/xmls/textures", "Textures");
        _sounds = LoadLocalizationXML(xmlPath + "/xmls/sounds", "Sounds");
        _fonts = LoadLocalizationXML(xmlPath + "/xmls/fonts", "Fonts");

        // Stored on every change, so the next Initialize starts in this language.
        PlayerPrefs.SetString(CURRENT_LANGUAGE_KEY, language);
    }

    private void RefreshLocalization()
    {
        // Every F2UText has its font cleared in a first pass before any of them reloads its text
        // and font in a second pass; sprites below follow the same two-pass order with their
        // atlases.
        Object[] f2uTextsInScene = Object.FindObjectsOfType(typeof(F2UText));

        for (int i = 0; i < f2uTextsInScene.Length; i++)
        {
            F2UText f2uText = f2uTextsInScene[i] as F2UText;
            f2uText.Font = null;
        }

        for (int i = 0; i < f2uTextsInScene.Length; i++)
        {
            F2UText f2uText = f2uTextsInScene[i] as F2UText;
            f2uText.RefreshLocalizedText();
            f2uText.LoadFont();
        }

        Object[] f2uSpritesInScene = Object.FindObjectsOfType(typeof(F2UBaseSprite));

        for (int i = 0; i < f2uSpritesInScene.Length; i++)
        {
            F2UBaseSprite f2uSprite = f2uSpritesInScene[i] as F2UBaseSprite;
            f2uSprite.TextureAtlas = null;
        }

        for (int i = 0; i < f2uSpritesInScene.Length; i++)
        {
            F2UBaseSprite f2uSprite = f2uSpritesInScene[i] as F2UBaseSprite;
            f2uSprite.LoadTexture();
        }

        // Drops cached audio clips, which may have been loaded through the old language's sound
        // paths.
        F2USoundManager.ReleaseAudioClipsCache();
    }

    #region XML
    private Dictionary<string, F2UXMLTag> LoadLocalizationXML(string xmlPath, string xmlTag)
    {
        TextAsset textAsset = F2UAssetsUtils.LoadAssetAtPath<TextAsset>(xmlPath + ".xml", true);

        if (textAsset != null)
        {
            F2UXML xml = new F2UXML(textAsset);
            return xml.Children[xmlTag].Children;
        }

        // A missing file only logs a warning and yields an empty map, so a language can omit any
        // of the four files.
        F2ULogManager.F2ULog("Localization xml does not exist at resource path '" + xmlPath + "'.", F2ULogManager.Type.Warning, null);
        
        return new Dictionary<string, F2UXMLTag>();
    }
    #endregion XML

    #region Sounds
    public string LocalizeSound(string soundKey)
    {
        // Only the file name part of the key is matched, so "sfx/click" and "click" hit the same
        // entry; an unmatched key is returned as given.
        string filename = Path.GetFileName(soundKey);

        if (_sounds.ContainsKey(filename))
        {
            return _sounds[filename].Attributes["path"];
        }

        return soundKey;
    }
    #endregion Sounds

    #region Texts
    public string LocalizeText(string textKey)
    {
        if (_texts.ContainsKey(textKey))
        {
            string text = _texts[textKey].Attributes["text"];
            // The fixer applies only to found texts; a missing key comes back unchanged and
            // unfixed.
            return _localizationFixer == null ? text : _localizationFixer.FixLocalizationText(text);
        }

        return textKey;
    }

    public void LocalizeF2UText(F2UText f2uText)
    {
        // Acts only in play mode, and only while the component's Text is still a key. Afterwards
        // Text holds the localized string, and StyleKey becomes empty when the entry has no
        // styleKey.
        if (Application.isPlaying && _texts.ContainsKey(f2uText.Text))
        {
            F2UXMLTag tag = _texts[f2uText.Text];
            string text = tag.GetStringAttribute("text", f2uText.Text);

            string styleKey = tag.GetStringAttribute("styleKey", string.Empty);
            f2uText.StyleKey = styleKey;

            f2uText.Text = _localizationFixer == null ? text : _localizationFixer.FixLocalizationText(text);
        }
    }
    #endregion Texts

    #region Textures
    public TextAsset LocalizeTexture(TextAsset atlasTextAsset)
    {
        // Looks up by asset name; when the textures map has an entry, the asset is swapped for the
        // .bytes asset at that path, otherwise the given one is returned.
        string localizationPath = LocalizeTexture(atlasTextAsset.name);

        if (localizationPath != null)
        {
            // The original asset is replaced by whatever this load returns.
            atlasTextAsset = F2UAssetsUtils.LoadAssetAtPath<TextAsset>(localizationPath + ".bytes", true);
        }

        return atlasTextAsset;
    }

    public bool IsTextureLocalized(TextAsset atlasTextAsset)
    {
        string localizationPath = LocalizeTexture(atlasTextAsset.name);
        return localizationPath != null;
    }
 
    public string LocalizeTexture(string textureKey)
    {
        // Matched by file name like sounds, but an unmatched key gives null, which the TextAsset
        // overloads treat as not localized.
        string filename = Path.GetFileName(textureKey);

        if (_textures.ContainsKey(filename))
        {
            return _textures[filename].Attributes["path"];
        }

        return null;
    }
    #endregion Textures

	#region Fonts
	public TextAsset LocalizeFont(TextAsset fontTextAsset)
	{
		// Same rule as textures: swapped for the .bytes asset at the fonts map path, kept when no
		// entry exists.
		string localizationPath = LocalizeFont(fontTextAsset.name);
		
		if (localizationPath != null)
		{
			fontTextAsset = F2UAssetsUtils.LoadAssetAtPath<TextAsset>(localizationPath + ".bytes", true);
		}
		
		return fontTextAsset;
	}
	
	public string LocalizeFont(string fontKey)
	{
		string filename = Path.GetFileName(fontKey);
		
		if (_fonts.ContainsKey(filename))
		{
			return _fonts[filename].Attributes["path"];
		}
		
		return null;
	}
    #endregion Fonts
}
