/*
 * Builds an F2UAnimation from its binary asset. After a magic byte, three format bytes and a
 * version number, it reads in fixed order the frame count, then count-prefixed labels, actions,
 * sounds and layers. Each layer becomes a timeline whose child object is a same-named child
 * transform when found, else one created by layer type and the parent's SpriteType: sprite, sprite
 * renderer, batched sprite, nested animation or text. Nested animations load their own binary by
 * path. A bad header or version logs an error and returns before any collection is cleared.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

using Color = UnityEngine.Color;

public sealed class F2UAnimationBinaryReader
{
  /// <summary>
  /// Placeholder Z given to created children; SetChildrenZs replaces any Z still equal to it.
  /// </summary>
  public const float DEFAULT_OBJECTS_Z = -1.1234567f;
  public const int CURRENT_BINARY_VERSION = 2;

  /// <summary>
  /// Appends ".bytes" to the path; the AnimationBinary setter reads immediately only when the
  /// animation is already initialized.
  /// </summary>
  private static void ReadAnimationFromPath(F2UAnimation animation, string animatedSpritePath)
  {
    TextAsset animatedSprite = F2UAssetsUtils.LoadAssetAtPath<TextAsset>(animatedSpritePath + ".bytes", false);
    if (animatedSprite != null)
    {
      animation.AnimationBinary = animatedSprite;
    }
    else
    {
      F2ULogManager.F2ULog("Animated sprite binary wasn't found at path = '" + animatedSpritePath + "', animated sprite binaries must exist, please fix the error by importing the xfl again", F2ULogManager.Type.Error, animation.gameObject);
    }
  }

  public static void ReadAnimation(F2UAnimation animation, TextAsset textAssetBinary)
  {
    // Both streams are disposed before sounds are preloaded.
    using (MemoryStream memoryStream = new MemoryStream(textAssetBinary.bytes))
    {
      using (BinaryReader binaryReader = new BinaryReader(memoryStream))
      {
        ReadAnimation(animation, binaryReader, textAssetBinary.name);
      }
    }

    if (animation.PreloadSounds && F2USoundManager.Instance)
    {
      // Copies the sound names into a list before loading each clip.
      List<string> names = new List<string>(animation.Sounds.Values);
      for (int i = 0; i < names.Count; i++)
      {
        F2USoundManager.LoadAudioClip(names[i]);
      }
    }
  }

  /// <summary>
  /// Reads strictly in field order; truncated data makes BinaryReader throw partway, leaving the
  /// collections partly refilled.
  /// </summary>
  private static void ReadAnimation(F2UAnimation animation, BinaryReader binaryReader, string fileName)
  {
    //Begin Read Header
    byte header_byte1 = binaryReader.ReadByte();
    if (header_byte1 == F2UBinaryUtils.MAGIC_BINARY_BYTE)
    {
      byte header_byte2 = binaryReader.ReadByte();
      byte header_byte3 = binaryReader.ReadByte();
      byte header_byte4 = binaryReader.ReadByte();
      if (header_byte2 == 70 && header_byte3 == 80 && header_byte4 == 65)
      {
        int binaryVersion = binaryReader.ReadInt32();

        // Only an exact version match is read; older and newer files are both rejected.
        if (binaryVersion == CURRENT_BINARY_VERSION)
        {
          //Begin Read Variables
          int totalFrames = binaryReader.ReadInt32();
          animation.TotalFrames = totalFrames;

          int labelsCount = binaryReader.ReadInt32();
          // Only the label dictionary is cleared here; F2UAnimation clears the ordered name list
          // before each read.
          animation.Labels.Clear();
          for (int i = 0; i < labelsCount; i++)
          {
            ReadLabel(animation, binaryReader);
          }

          int actionsCount = binaryReader.ReadInt32();
          animation.Actions.Clear();
          for (int i = 0; i < actionsCount; i++)
          {
            ReadAction(animation, binaryReader);
          }

          int soundsCount = binaryReader.ReadInt32();
          animation.Sounds.Clear();
          for (int i = 0; i < soundsCount; i++)
          {
            ReadSound(animation, binaryReader);
          }

          int layersCount = binaryReader.ReadInt32();
          animation.Timelines.Clear();
          for (int i = 0; i < layersCount; i++)
          {
            ReadLayer(animation, binaryReader);
          }

          //Only set if game object is active
          if (animation.gameObject.activeSelf)
          {
            // force makes every timeline apply frame 0 even when its current keyframe still covers
            // it.
            animation.GotoAndPlay(0, true);
          }

          // Read but unused; nothing after this string is read.
          binaryReader.ReadString(); //fla path
          //End Read Variables
        }
        else
        {
          F2ULogManager.F2ULog("File = '" + fileName + "' has an unsupported binary version = '" + binaryVersion + "', the supported binary version is '" + CURRENT_BINARY_VERSION + "'. Please reimport the XFL in order to fix this issue.", F2ULogManager.Type.Error, animation.gameObject);
        }
      }
      else
      {
        F2ULogManager.F2ULog("File = '" + fileName + "' doesn't contain the correct Brightpath Animation format. Please reimport the XFL in order to fix this issue.", F2ULogManager.Type.Error, animation.gameObject);
      }
    }
    else
    {
      F2ULogManager.F2ULog("File = '" + fileName + "' is not a correct binary format. Please reimport the XFL in order to fix this issue.", F2ULogManager.Type.Error, animation.gameObject);
    }
    //End Read Header
  }

  private static void ReadLabel(F2UAnimation animation, BinaryReader binaryReader)
  {
    // Frame comes before name; AddLabel throws on a repeated name.
    int frame = binaryReader.ReadInt32();
    string name = binaryReader.ReadString();

    animation.AddLabel(name, frame);
  }

  private static void ReadAction(F2UAnimation animation, BinaryReader binaryReader)
  {
    int frame = binaryReader.ReadInt32();
    int actionType = binaryReader.ReadInt32();
    int goToFrame = binaryReader.ReadInt32();

    // Cast without a range check, so an unknown value matches no case in CheckForActions.
    F2UKeyFrameAction.ActionTypes convertedActionType = (F2UKeyFrameAction.ActionTypes)actionType;

    // Add throws on a second action for the same frame.
    animation.Actions.Add(frame, new F2UKeyFrameAction(convertedActionType, goToFrame));
  }

  private static void ReadSound(F2UAnimation animation, BinaryReader binaryReader)
  {
    int frame = binaryReader.ReadInt32();
    string name = binaryReader.ReadString();

    // On duplicate frames the first sound is kept; the string is still read so the stream stays
    // aligned.
    if (!animation.Sounds.ContainsKey(frame))
    {
      animation.Sounds.Add(frame, name);
    }
  }

  /// <summary>
  /// Stored in the binary as an int in declared order; an unknown value matches no case in
  /// GetChildAnimatedObject, which then returns whatever child was found, possibly null.
  /// </summary>
  public enum LayerTypes
  {
    Sprite,
    Animation,
    Text
  }

  private static void ReadLayer(F2UAnimation animation, BinaryReader binaryReader)
  {
    // Layer layout is type, keyframe count, keyframes, then name and path, so the child object is
    // resolved only after every keyframe is read.
    int layerTypeValue = binaryReader.ReadInt32();
    LayerTypes layerType = (LayerTypes)layerTypeValue;
    int keyframesCount = binaryReader.ReadInt32();

    F2UAnimatedObjectTimeline animatedObjectTimeline = new F2UAnimatedObjectTimeline();
    for (int i = 0; i < keyframesCount; i++)
    {
      ReadKeyFrame(animatedObjectTimeline, binaryReader, layerType);
    }

    string name = binaryReader.ReadString();
    animatedObjectTimeline.Name = name;

    string path = binaryReader.ReadString();
    // Example: a stored path "ui/button" becomes "f2u/ui/button".
    path = "f2u/" + path;

    IF2UAnimatedObject animatedObject = GetChildAnimatedObject(layerType, name, path, animation);
    animatedObjectTimeline.AnimatedObject = animatedObject;

    animation.Timelines.Add(animatedObjectTimeline);
  }

  /// <summary>
  /// Looks for a child transform of that name and returns the first of F2UAnimatedObject, F2USprite
  /// or F2USpriteRenderer it carries, calling Init on it; null when the child or all three
  /// components are absent.
  /// </summary>
  private static IF2UAnimatedObject FindChildAnimatedObject(string name, F2UAnimation parentAnimation)
  {
    Transform childTransform = parentAnimation.transform.Find(name);

    if (childTransform != null)
    {
      F2UAnimatedObject childAnimatedObject = childTransform.GetComponent<F2UAnimatedObject>();

      if (childAnimatedObject != null)
      {
        childAnimatedObject.Init();
        return childAnimatedObject;
      }
      else
      {
        F2USprite childAnimatedSprite = childTransform.GetComponent<F2USprite>();

        if (childAnimatedSprite != null)
        {
          childAnimatedSprite.Init();
          return childAnimatedSprite;
        }
        else
        {
          F2USpriteRenderer childAnimatedSpriteRenderer = childTransform.GetComponent<F2USpriteRenderer>();

          if (childAnimatedSpriteRenderer != null)
          {
            childAnimatedSpriteRenderer.Init();
            return childAnimatedSpriteRenderer;
          }
        }
      }
    }

    return null;
  }

  private static IF2UAnimatedObject GetChildAnimatedObject(LayerTypes type, string name, string filePath, F2UAnimation parentAnimation)
  {
    // Animation and text layers reuse a found child as is; sprite layers may replace it in
    // InitializeSpriteLayer.
    IF2UAnimatedObject animatedObject = FindChildAnimatedObject(name, parentAnimation);

    switch (type)
    {
      case LayerTypes.Sprite:
        {
          animatedObject = InitializeSpriteLayer(parentAnimation, animatedObject, name, filePath);
        }
        break;

      case LayerTypes.Animation:
        {
          if (animatedObject == null)
          {
            animatedObject = CreateNewAnimation(name, filePath, parentAnimation);
          }
        }
        break;

      case LayerTypes.Text:
        {
          if (animatedObject == null)
          {
            animatedObject = CreateNewText(name, filePath, parentAnimation);
          }
        }
        break;
    }

    return animatedObject;
  }

  // Initialize the sprite layers : create new sprites or batched sprites.
  private static IF2UAnimatedObject InitializeSpriteLayer(F2UAnimation parentAnimation, IF2UAnimatedObject iAnimatedObject, string name, string filePath)
  {
    // Appends the last path segment again, so "f2u/ui/button" becomes "f2u/ui/button/button".
    filePath = filePath + "/" + Path.GetFileName(filePath);

    // A child of the other sprite kind, left from an earlier sprite type, is destroyed and built
    // again.
    iAnimatedObject = DestroyExistentSprites(parentAnimation, iAnimatedObject);

    switch (parentAnimation.SpriteType)
    {
      case F2UAnimation.AnimationSpriteType.F2UBatchedSprite:
        {
          if (F2USpriteBatchingManager.Instance != null)
          {
            // The batched sprite takes its atlas from the layer's sprite child, which is created
            // when it does not exist yet.
            if (iAnimatedObject == null)
            {
              iAnimatedObject = CreateNewSprite(name, filePath, parentAnimation);
            }

            F2UBaseSprite baseSprite = iAnimatedObject as F2UBaseSprite;

            // Hide the existing child sprite; the batched sprite replaces it.
            baseSprite.IsVisible = false;

            // Set the batch sprite in the timeline for animation.
            F2UBatchedSprite batchedSprite = new F2UBatchedSprite();
            batchedSprite.Name = name;
            // Placeholder Z, replaced by SetChildrenZs, which Initialize runs for batched
            // animations after the read.
            batchedSprite.Z = DEFAULT_OBJECTS_Z;
            batchedSprite.ParentAnimatedObject = parentAnimation;
            batchedSprite.TextureAtlas = baseSprite.TextureAtlas;

            // Manually add a sprite.
            F2USpriteBatchingManager.Instance.Add(batchedSprite);

            // Use the new batched sprite in the timeline animation.
            iAnimatedObject = batchedSprite;
          }
          else
          {
            // Without a batching manager the layer falls back to a plain sprite child.
            if (iAnimatedObject == null)
            {
              iAnimatedObject = CreateNewSprite(name, filePath, parentAnimation);
            }
          }
        }
        break;

      case F2UAnimation.AnimationSpriteType.F2USprite:
        {
          if (iAnimatedObject == null)
          {
            iAnimatedObject = CreateNewSprite(name, filePath, parentAnimation);
          }
        }
        break;

      case F2UAnimation.AnimationSpriteType.F2USpriteRenderer:
        {
          if (iAnimatedObject == null)
          {
            iAnimatedObject = CreateNewSpriteRenderer(name, filePath, parentAnimation);
          }
        }
        break;
    }

    return iAnimatedObject;
  }

  /// <summary>
  /// Destroys a found child of the sprite kind the current SpriteType does not use and returns null
  /// so the caller creates one of the right kind; batched animations keep whatever was found.
  /// </summary>
  private static IF2UAnimatedObject DestroyExistentSprites(F2UAnimation parentAnimation, IF2UAnimatedObject iAnimatedObject)
  {
    switch (parentAnimation.SpriteType)
    {
      case F2UAnimation.AnimationSpriteType.F2UBatchedSprite:
        break;

      case F2UAnimation.AnimationSpriteType.F2USprite:
        {
          F2USpriteRenderer spriteRenderer = iAnimatedObject as F2USpriteRenderer;

          if (spriteRenderer != null)
          {
            spriteRenderer.Release();
            // true allows destroying assets, so prefab asset objects are not refused.
            Object.DestroyImmediate(spriteRenderer.gameObject, true);

            return null;
          }
        }
        break;

      case F2UAnimation.AnimationSpriteType.F2USpriteRenderer:
        {
          F2USprite sprite = iAnimatedObject as F2USprite;

          if (sprite != null)
          {
            sprite.Release();
            Object.DestroyImmediate(sprite.gameObject, true);

            return null;
          }
        }
        break;
    }

    return iAnimatedObject;
  }

  private static TextAsset LoadTextureAtlasBinary(string texturePath)
  {
    TextAsset textureAtlasBinary = F2UAssetsUtils.LoadAssetAtPath<TextAsset>(texturePath + ".bytes", false);
    if (textureAtlasBinary != null)
    {
      return textureAtlasBinary;
    }
    else
    {
      // Returns null after logging, and the created sprite then gets no atlas binary.
      F2ULogManager.F2ULog("Texture at path = '" + texturePath + "' wasn't found. Texture must exist, please check that the specified texture exists.", F2ULogManager.Type.Error, null);
    }

    return null;
  }

  /// <summary>
  /// The nested animation matches its parent's class, so an F2UAdvancedAnimation parent gets an
  /// advanced child, and otherwise both branches do the same steps.
  /// </summary>
  private static F2UAnimation CreateNewAnimation(string name, string filePath, F2UAnimation parentAnimation)
  {
    F2UAdvancedAnimation advancedParentAnimation = parentAnimation as F2UAdvancedAnimation;

    if (advancedParentAnimation == null)
    {
      F2UAnimation newAnimatedSprite = F2UUIUtils.NewF2UAnimatedSprite();

      newAnimatedSprite.name = name;

      // Copied before the binary is assigned, since building sprite layers reads SpriteType.
      newAnimatedSprite.SpriteType = parentAnimation.SpriteType;

      newAnimatedSprite.transform.parent = parentAnimation.transform;

      newAnimatedSprite.transform.localScale = Vector3.one;
      newAnimatedSprite.transform.localPosition = Vector3.zero;

      newAnimatedSprite.Z = DEFAULT_OBJECTS_Z;

      // Loaded before Init so a read during initialization finds the binary.
      ReadAnimationFromPath(newAnimatedSprite, filePath);

      newAnimatedSprite.Init();

      return newAnimatedSprite;
    }
    else
    {
      F2UAdvancedAnimation newAdvancedAnimatedSprite = F2UUIUtils.NewF2UAdvancedAnimation();

      newAdvancedAnimatedSprite.name = name;

      newAdvancedAnimatedSprite.SpriteType = parentAnimation.SpriteType;

      newAdvancedAnimatedSprite.transform.parent = parentAnimation.transform;

      newAdvancedAnimatedSprite.transform.localScale = Vector3.one;
      newAdvancedAnimatedSprite.transform.localPosition = Vector3.zero;

      newAdvancedAnimatedSprite.Z = DEFAULT_OBJECTS_Z;

      ReadAnimationFromPath(newAdvancedAnimatedSprite, filePath);

      newAdvancedAnimatedSprite.Init();

      return newAdvancedAnimatedSprite;
    }
  }

  private static F2USprite CreateNewSprite(string name, string filePath, F2UAnimation parentAnimation)
  {
    F2USprite newSpriteTexture = F2UUIUtils.NewF2USprite();

    newSpriteTexture.name = name;

    newSpriteTexture.transform.parent = parentAnimation.transform;

    newSpriteTexture.transform.localScale = Vector3.one;
    newSpriteTexture.transform.localPosition = Vector3.zero;

    // The atlas binary is looked up at the doubled path with ".bytes" appended.
    newSpriteTexture.TextureAtlasBinary = LoadTextureAtlasBinary(filePath);

    newSpriteTexture.Z = DEFAULT_OBJECTS_Z;

    newSpriteTexture.Init();

    return newSpriteTexture;
  }

  private static F2USpriteRenderer CreateNewSpriteRenderer(string name, string filePath, F2UAnimation parentAnimation)
  {
    F2USpriteRenderer newSpriteTexture = F2UUIUtils.NewF2USpriteRenderer();

    newSpriteTexture.name = name;

    newSpriteTexture.transform.parent = parentAnimation.transform;

    newSpriteTexture.transform.localScale = Vector3.one;
    newSpriteTexture.transform.localPosition = Vector3.zero;

    newSpriteTexture.TextureAtlasBinary = LoadTextureAtlasBinary(filePath);

    newSpriteTexture.Z = DEFAULT_OBJECTS_Z;

    newSpriteTexture.Init();

    return newSpriteTexture;
  }

  private static F2UText CreateNewText(string name, string filePath, F2UAnimation parentAnimation)
  {
    F2UText newText = F2UUIUtils.NewF2UText();

    newText.name = name;

    newText.transform.parent = parentAnimation.transform;

    newText.transform.localScale = Vector3.one;
    newText.transform.localPosition = Vector3.zero;

    newText.Z = DEFAULT_OBJECTS_Z;

    // Text layers read from the layer path itself, without the segment doubling sprite layers get.
    F2UTextBinaryReader.ReadTextFromPath(newText, filePath);

    newText.Init();

    return newText;
  }

  /// <summary>
  /// Keyframe layout: frame, texture index, loop type, tween, ease, four bezier floats, length,
  /// then alpha before red, green, blue, then position, scale, rotation and pivot.
  /// </summary>
  private static void ReadKeyFrame(F2UAnimatedObjectTimeline spriteTimeline, BinaryReader binaryReader, LayerTypes layerType)
  {
    int frame = binaryReader.ReadInt32();
    int textureIndex = binaryReader.ReadInt32();
    int loopType = binaryReader.ReadInt32();
    int tween = binaryReader.ReadInt32();
    int ease = binaryReader.ReadInt32();
    float bezierP1X = binaryReader.ReadSingle();
    float bezierP1Y = binaryReader.ReadSingle();
    float bezierP2X = binaryReader.ReadSingle();
    float bezierP2Y = binaryReader.ReadSingle();
    int length = binaryReader.ReadInt32();

    float alpha = binaryReader.ReadSingle();
    float colorRed = binaryReader.ReadSingle();
    float colorGreen = binaryReader.ReadSingle();
    float colorBlue = binaryReader.ReadSingle();
    Color color = new Color(colorRed, colorGreen, colorBlue, alpha);

    float positionX = binaryReader.ReadSingle();
    float positionY = binaryReader.ReadSingle();
    float scaleX = binaryReader.ReadSingle();
    float scaleY = binaryReader.ReadSingle();
    float rotation = binaryReader.ReadSingle();
    float pivotX = binaryReader.ReadSingle();
    float pivotY = binaryReader.ReadSingle();

    // Y is negated before the pixel-to-world conversion, and rotation is negated below.
    Vector2 position = F2UTextureAtlasBinaryReader.PixelsPositionToWorldPosition(new Vector2(positionX, -positionY));

    // Ease and tween are stored as ints, and only exactly 1 counts as true.
    F2UTransformData transformData = new F2UTransformData(position, new Vector2(scaleX, scaleY), -rotation, color, ease == 1, new Vector2(bezierP1X, bezierP1Y), new Vector2(bezierP2X, bezierP2Y), new Vector2(pivotX, pivotY));

    // Cast without a range check; an unknown value matches no case in LoopKeyframe.
    F2UKeyFrame.LoopTypes convertedLoopType = (F2UKeyFrame.LoopTypes)loopType;
    F2UKeyFrame newKeyFrame = new F2UKeyFrame(frame, textureIndex, convertedLoopType, length, tween == 1, transformData);
    spriteTimeline.AddKeyFrame(newKeyFrame);
  }
}
