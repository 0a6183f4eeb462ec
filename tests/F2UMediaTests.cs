/*
 * Builds throwaway game data on disk and runs the F2U animation, sprite, text, localization,
 * sound, music and scene-loading code against it. Media.Fresh resets the engine and points
 * Resources at a scratch copy of the shipped Resources folder, one per process, so every test that
 * calls it starts from the same files and can add its own. Media.Write and the binary builders
 * (Bin, Atlas, Font, Animation, Layer, Key) write files there, and Resources.Load finds them by
 * their path without the extension. Tests move time forward with Engine.Frame or Engine.Run, and
 * several end by asserting that Engine.Exceptions is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>A fresh world over a scratch copy of the shipped Resources, and the test-only data files the jobs read.</summary>
static class Media
{
    /// <summary>
    /// The Resources root as it was first found, before any Fresh replaced it. Later calls must
    /// copy from here, because by then rootPath names the scratch folder itself, and the delete in
    /// Fresh would wipe it before it could be copied.
    /// </summary>
    static string s_Shipped;

    public static string Root { get { return Resources.rootPath; } }

    public static void Fresh()
    {
        Engine.Reset();
        if (s_Shipped == null) s_Shipped = Resources.rootPath;
        // The process id keeps separate test processes apart, while tests in one process reuse
        // this folder and wipe it on each call.
        string root = Path.Combine(Path.GetTempPath(), "f2u-media-tests-" + Environment.ProcessId);
        if (Directory.Exists(root)) Directory.Delete(root, true);
        // The target paths here are absolute, and Path.Combine in Write returns an absolute second
        // argument unchanged. So these copies land under the new root even though Root still names
        // the old folder.
        foreach (string file in Directory.GetFiles(s_Shipped, "*", SearchOption.AllDirectories))
            Write(Path.Combine(root, Path.GetRelativePath(s_Shipped, file)), File.ReadAllBytes(file));
        // Setting rootPath also clears the Resources cache and every asset added with AddAsset, so
        // nothing loaded or registered in an earlier test survives.
        Resources.rootPath = root;
        // Saved data lives inside the scratch folder, so the next Fresh deletes it along with
        // everything else.
        Application.persistentDataPath = Path.Combine(root, "data");
        // The style sheet is read once, on first use: this world's is read anew.
        typeof(F2UStyleSheetManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>
    /// The path is relative to Root. An absolute path is written as given, because Path.Combine
    /// then drops Root. Missing folders are created, and an existing file is overwritten.
    /// </summary>
    public static void Write(string path, byte[] bytes)
    {
        path = Path.Combine(Root, path);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
    }

    /// <summary>Ints, floats, bytes, bools and .NET strings, little-endian, nested arrays flattened.</summary>
    public static byte[] Bin(params object[] values)
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        Put(writer, values);
        writer.Flush();
        return stream.ToArray();
    }

    /// <summary>
    /// The order of the type checks matters. A nested object[] is flattened first. A byte[] is
    /// written raw, with no length prefix. A string gets BinaryWriter's length prefix followed by
    /// its UTF-8 bytes. Any other type, such as char, long or double, falls through to the string
    /// cast and throws InvalidCastException, and a null throws ArgumentNullException.
    /// </summary>
    static void Put(BinaryWriter writer, object[] values)
    {
        foreach (object v in values)
        {
            if (v is object[]) Put(writer, (object[])v);
            else if (v is int) writer.Write((int)v);
            else if (v is float) writer.Write((float)v);
            else if (v is byte) writer.Write((byte)v);
            else if (v is bool) writer.Write((bool)v);
            else if (v is short) writer.Write((short)v);
            else if (v is ushort) writer.Write((ushort)v);
            else if (v is uint) writer.Write((uint)v);
            else if (v is byte[]) writer.Write((byte[])v);
            else writer.Write((string)v);
        }
    }

    /// <summary>The clips that the sound manager's channels are playing.</summary>
    public static string[] Playing()
    {
        List<string> names = new List<string>();
        // Names come out in GetComponents order, so the assertions that use this check the channel
        // order as well as the clip names.
        foreach (AudioSource source in F2USoundManager.Instance.GetComponents<AudioSource>())
            if (source.isPlaying) names.Add(source.clip.name);
        return names.ToArray();
    }

    /// <summary>The PNG signature and IHDR size, all the stand-in reads of an image.</summary>
    public static byte[] Png(int width, int height)
    {
        // The array is 24 bytes, exactly as many as Resources reads from the head of an image.
        // Only bytes 18, 19, 22 and 23 change: the low two bytes of width and of height, high byte
        // first, so sizes above 65535 lose their upper bits. For example, width 300 sets bytes 18
        // and 19 to 1 and 44.
        byte[] png = { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 0, 0, 0, 0, 0 };
        png[18] = (byte)(width >> 8); png[19] = (byte)width; png[22] = (byte)(height >> 8); png[23] = (byte)height;
        return png;
    }

    /// <summary>An atlas f2u/textures/NAME/NAME (.bytes, .mat, .png) with frames of w x h pixels in a row; its material and image are named MATERIAL when given.</summary>
    public static void Atlas(string name, int frames, int w, int h, string folder = "f2u/textures", string material = null)
    {
        // Without a material name, the .mat and .png files take the atlas's name. With one
        // (deck_hd below), only the .bytes file keeps NAME, and the binary records the material's
        // name.
        material = material ?? name;
        // After the fixed header values come the image size, w * frames by h, and the frame count.
        // For example, Atlas("hero", 3, 30, 60) records a 90 x 60 image whose frames start at x 0,
        // 30 and 60.
        List<object> values = new List<object> { (byte)137, (byte)'F', (byte)'P', (byte)'T', 5, 0, w * frames, h, frames };
        for (int i = 0; i < frames; i++) values.Add(new object[] { i * w, 0, w, h, false });
        values.Add(name);
        values.Add(material);
        string dir = folder + "/" + name + "/";
        Write(dir + name + ".bytes", Bin(values.ToArray()));
        // An empty .mat file is enough. The Resources loader makes a Material from any .mat file
        // and uses the image of the same name beside it as its texture, sized from the PNG header
        // written on the next line.
        Write(dir + material + ".mat", new byte[0]);
        Write(dir + material + ".png", Png(w * frames, h));
    }

    /// <summary>A BMFont v3 binary f2u/fonts/NAME/NAME (.bytes, .mat, .png): chars {id, width, xadvance}, kerning {first, second, amount}.</summary>
    public static void Font(string name, int[] chars, int[] kernings)
    {
        List<object> records = new List<object>();
        // chars is read in triples of id, width and xadvance, so a length that is not a multiple
        // of three throws IndexOutOfRangeException on the last partial triple. Each triple becomes
        // one 20-byte record. Since i steps by 3, i * 10 places characters 30 pixels apart, and
        // every glyph is 60 pixels high.
        for (int i = 0; i < chars.Length; i += 3)
            records.Add(new object[] { (uint)chars[i], (ushort)(i * 10), (ushort)0, (ushort)chars[i + 1], (ushort)60, (short)0, (short)0, (short)chars[i + 2], (byte)0, (byte)15 });
        List<object> pairs = new List<object>();
        // Each kerning triple of first, second and amount becomes one 10-byte record.
        for (int i = 0; i < kernings.Length; i += 3)
            pairs.Add(new object[] { (uint)kernings[i], (uint)kernings[i + 1], (short)kernings[i + 2] });
        // The trailing null terminates the string, and the same bytes serve as both the font name
        // and the page file name.
        byte[] nameBytes = System.Text.Encoding.ASCII.GetBytes(name + "\0");
        string dir = "f2u/fonts/" + name + "/" + name;
        // Each block is a type byte and an int size, followed by exactly that many bytes. Block 1
        // holds 14 fixed bytes plus the name, block 2 holds 15, each char takes 20 and each
        // kerning pair 10. Three chars and one pair give sizes 60 and 10. With no pairs, block 5
        // is still written with size 0, which makes it five bytes in all.
        Write(dir + ".bytes", Bin((byte)'B', (byte)'M', (byte)'F', (byte)3,
            (byte)1, 14 + nameBytes.Length, (short)18, (byte)0, (byte)0, (ushort)100, new byte[8], nameBytes,
            (byte)2, 15, (ushort)60, (ushort)50, (ushort)256, (ushort)64, (ushort)1, new byte[5],
            (byte)3, nameBytes.Length, nameBytes,
            (byte)4, 20 * records.Count, records.ToArray(),
            (byte)5, 10 * pairs.Count, pairs.ToArray()));
        Write(dir + ".mat", new byte[0]);
        // 256 x 64 matches the texture width and height written in block 2.
        Write(dir + ".png", Png(256, 64));
    }

    /// <summary>An animation binary: labels {frame, name}, actions {frame, type, goto}, sounds {frame, name}, layers {type, keys, name, path}.</summary>
    public static byte[] Animation(int totalFrames, object[] labels, object[] actions, object[] sounds, params object[][] layers)
    {
        // The counts come from the flat arrays: labels in pairs, actions in triples, sounds in
        // pairs. If a length is odd for its group, integer division lowers the count, but every
        // value is still written.
        return Bin((byte)137, (byte)'F', (byte)'P', (byte)'A', 2, totalFrames, labels.Length / 2, labels, actions.Length / 3, actions,
                   sounds.Length / 2, sounds, layers.Length, layers, "scene.fla");
    }

    /// <summary>A layer whose keyframes each span length frames from frame, at pixel position (x, y), as the reader uses the fields.</summary>
    public static object[] Layer(int type, string name, string path, params object[][] keys)
    {
        // keys.Length goes ahead of the keys so the reader knows how many 21-value records follow.
        return new object[] { type, keys.Length, keys, name, path };
    }

    public static object[] Key(int frame, int textureIndex, int length, float x, float y, int loopType = 0, bool tween = false)
    {
        // Only the frame, texture index, loop type, tween flag, length (the tenth value) and x and
        // y (the fifteenth and sixteenth) vary; every other field is fixed. tween is written as
        // the int 0 or 1, so it takes four bytes, not one.
        return new object[] { frame, textureIndex, loopType, tween ? 1 : 0, 0, 0f, 0f, 0f, 0f, length, 1f, 1f, 1f, 1f, x, y, 1f, 1f, 0f, 0f, 0f };
    }
}

public class F2UBuildSettingsTests
{
    [Fact]
    public void TheAnimationManagerFollowsTheBuildSettingsFile()
    {
        Engine.Reset();
        F2UBuildSettings.Instance.Reload();
        Assert.Equal(F2UConstantsUtils.F2U_RESOURCES_PATH, F2UConstantsUtils.ResourcesPath);

        F2UAnimationManager manager = F2UAnimationManager.Instance;
        Assert.Equal(60, Application.targetFrameRate);
        // 1/60 is compared to five decimal places because fixedDeltaTime is a float.
        Assert.Equal(1f / 60f, Time.fixedDeltaTime, 5);
        Assert.Equal(30f, manager.AnimationsFPS);
        Assert.Equal(F2UAnimationManager.UpdateMethod.FixedUpdate, manager.UpdateAnimationsMethod);
    }
}

public class F2UAnimationTests
{
    [Fact]
    public void AnAnimationPlaysItsLayersLabelsActionsAndSoundsAtTheManagersRate()
    {
        Media.Fresh();
        // Three 30 x 60 frames. The layers name this atlas textures/hero, without the f2u/ prefix
        // that the files carry.
        Media.Atlas("hero", 3, 30, 60);
        Media.Write("f2u/sounds/step.wav", new byte[8]);
        // blink has 2 frames and one layer, eye, which shows texture index 2 for both frames. The
        // main binary nests blink through its layer of type 1.
        Media.Write("f2u/animations/blink.bytes", Media.Animation(2, new object[0], new object[0], new object[0],
            Media.Layer(0, "eye", "textures/hero", Media.Key(0, 2, 2, 0f, 0f))));
        Media.Write("f2u/texts/title.bytes", Media.Bin((byte)137, (byte)'F', (byte)'P', (byte)'S', 1, 0, 300f, 30f, 0, 0, 0f, 0f, 12f, 0f, 0f, 0f, 0f, "Hello", "Arial"));
        // Six frames, with the label idle at 0 and run at 3, one action at frame 5 and the step
        // sound at frame 1. Below, the test reads layer type 0 back as a sprite renderer, type 1
        // as a nested animation and type 2 as a text.
        TextAsset binary = new TextAsset(Media.Animation(6, new object[] { 0, "idle", 3, "run" }, new object[] { 5, 0, 0 }, new object[] { 1, "sounds/step" },
            Media.Layer(0, "body", "textures/hero", Media.Key(0, 0, 3, 0f, 0f, 1), Media.Key(3, 1, 3, 300f, -300f, 0, true)),
            Media.Layer(1, "blink", "animations/blink", Media.Key(0, 0, 6, 0f, 0f)),
            Media.Layer(2, "title", "texts/title", Media.Key(3, 0, 3, 0f, 0f))));
        F2UUIUtils.NewF2USoundManager();
        GameObject container = new GameObject("container");

        F2UAnimation animation = F2UUIUtils.LoadAnimation(container.transform, binary);
        Engine.Frame();
        F2USpriteRenderer body = animation.GetChildByName<F2USpriteRenderer>("body");
        F2UAnimation blink = animation.GetChildByName<F2UAnimation>("blink");
        F2UText title = animation.GetChildByName<F2UText>("title");
        // One frame in, the animation is at frame 1. title's only key starts at frame 3, so the
        // text already exists but is expected to be hidden.
        Assert.Equal(1, animation.CurrentFrame);
        Assert.Equal(1, body.TextureAtlasIndex);
        Assert.Equal(3, body.TextureAtlas.Sprites.Count);
        Assert.Equal(2, blink.GetChildByName<F2USpriteRenderer>("eye").TextureAtlasIndex);
        Assert.Equal("Hello", title.Text);
        Assert.False(title.IsVisible);
        // Colour propagation is switched on before Color is set. Here the sprite renderer is
        // expected at alpha 0.5, while the batched copy below reports 0.25, so the two paths are
        // checked separately.
        F2UUIUtils.SetUpdateHierarchyColorEnableRecursively(container.transform, true);
        animation.Color = new Color(0.5f, 0.5f, 0.5f, 0.25f);
        Assert.Equal(0.5f, body.GetComponent<SpriteRenderer>().color.a);

        Engine.Frame();
        Assert.Equal(new[] { "step" }, Media.Playing());
        // The run label is frame 3, where body's second key starts at x 300. The expected 1.002
        // for those 300 pixels is the same value the text test expects for a 300-pixel box.
        animation.GotoAndStop("run");
        Engine.Frame();
        Assert.Equal(3, animation.CurrentFrame);
        Assert.Equal("run", animation.GetCurrentLabel());
        Assert.Equal(1.002f, body.transform.localPosition.x, 3);
        Assert.True(title.IsVisible);

        animation.GotoAndPlay(4);
        F2UAnimationManager.Instance.PauseAll();
        // While paused, a whole frame passes without the animation advancing.
        Engine.Frame();
        Assert.Equal(4, animation.CurrentFrame);
        F2UAnimationManager.Instance.ResumeAll();
        // At the 30 animation frames per second that the build settings test expects, 0.2 s is
        // about six frames. Playback is still expected to halt at 5, the frame of the binary's
        // only action.
        Engine.Run(0.2f);
        Assert.Equal(5, animation.CurrentFrame);
        Assert.False(animation.IsPlaying);
        animation.Play();
        Engine.Run(0.05f);
        Assert.True(animation.IsPlaying);

        GameObject pile = new GameObject("pile");
        pile.SetActive(false);
        // The batched variant sits on an inactive object and is initialised by hand with Init
        // before anything is read from it.
        F2UAnimation batched = pile.AddComponent<F2UAnimation>();
        batched.SpriteType = F2UAnimation.AnimationSpriteType.F2UBatchedSprite;
        batched.AnimationBinary = binary;
        batched.Init();
        Assert.Equal(3, batched.GetChildByName<F2UBatchedSprite>("body").TextureAtlas.Sprites.Count);
        F2UUIUtils.SetUpdateHierarchyColorEnableRecursively(pile.transform, true);
        batched.Color = new Color(0.5f, 0.5f, 0.5f, 0.25f);
        Assert.Equal(0.25f, batched.GetChildByName<F2UBatchedSprite>("body").ParentHierarchyColor.a);

        GameObject prefab = new GameObject("door");
        prefab.SetActive(false);
        prefab.AddComponent<F2UAdvancedAnimation>().AnimationBinary = binary;
        Resources.AddAsset("f2u/prefabs/door", prefab);
        F2UAdvancedAnimation door = (F2UAdvancedAnimation)F2UUIUtils.LoadPrefabAnimation(container.transform, "f2u/prefabs/door");
        List<string> calls = new List<string>();
        // Each callback is expected once, and both at frame 5: playing from run stops there within
        // 0.1 s, and the 2-frame cross-fade back into run ends at the same frame.
        door.GotoAndPlay("run", a => calls.Add("stopped at " + a.CurrentFrame));
        Engine.Run(0.1f);
        door.CrossFadeInFrames("run", 2, a => calls.Add("faded at " + a.CurrentFrame));
        Engine.Run(0.1f);
        Assert.Equal(new[] { "stopped at 5", "faded at 5" }, calls);
        
        Assert.True(door.IsPlaying);
        // Swapping in a binary with no layers and only the label open at frame 0 is expected to
        // take effect at once, with no frame passing.
        door.AnimationBinary = new TextAsset(Media.Animation(2, new object[] { 0, "open" }, new object[0], new object[0]));
        Assert.Equal("open", door.GetCurrentLabel());
        // Compared with == rather than Assert.Null, so that the operator UnityEngine.Object uses
        // decides. The first animation is expected to be gone by this point.
        Assert.True(animation == null);
        Assert.Empty(Engine.Exceptions);
    }
}

public class F2USpriteTests
{
    [Fact]
    public void SpritesShareAnAtlasThatIsReleasedWithItsLastUser()
    {
        Media.Fresh();
        // Two 40 x 60 frames in one 80 x 60 image.
        Media.Atlas("cards", 2, 40, 60);
        TextAsset binary = (TextAsset)Resources.Load("f2u/textures/cards/cards", typeof(TextAsset));
        F2USprite sprite = F2UUIUtils.NewF2USprite();
        sprite.TextureAtlasBinary = binary;
        sprite.TextureAtlasIndex = 1;
        F2USpriteRenderer spriteRenderer = F2UUIUtils.NewF2USpriteRenderer();
        spriteRenderer.TextureAtlasBinary = binary;
        GameObject hand = new GameObject("hand");
        F2UBatchedSprite[] batched = { new F2UBatchedSprite(), new F2UBatchedSprite() };
        foreach (F2UBatchedSprite b in batched)
        {
            b.ParentTransform = hand.transform;
            b.TextureAtlasBinary = binary;
            F2USpriteBatchingManager.Instance.Add(b);
        }
        Engine.Frame();

        F2UTextureAtlas atlas = sprite.TextureAtlas;
        Assert.Same(atlas, spriteRenderer.TextureAtlas);
        Assert.Same(atlas, batched[1].TextureAtlas);
        // Four users share the one atlas built from this binary: the sprite, the sprite renderer
        // and the two batched sprites.
        Assert.Equal(4, atlas.ReferenceCount);
        Assert.Equal(40 * F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE, sprite.GetLocalSize().x, 4);
        Assert.Equal(60 * F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE, spriteRenderer.GetLocalSize().y, 4);
        // Frame 1 covers x 40 to 80 of 80 pixels, so its u runs from 0.5 to 1.
        Assert.Contains(new Vector2(0.5f, 0f), sprite.Mesh.uv);
        Assert.Contains(new Vector2(1f, 1f), sprite.Mesh.uv);
        F2USpriteBatcher batcher = F2USpriteBatchingManager.Instance.transform.GetChild(0).GetComponent<F2USpriteBatcher>();
        // Two batched sprites of four vertices each give 8.
        Assert.Equal(8, batcher.GetComponent<MeshFilter>().mesh.vertices.Length);

        // The renderer gets its own 64 x 32 texture and so leaves the shared atlas. Changing the
        // sprite's material to the path it already uses keeps the sprite on the shared atlas.
        F2UUIUtils.SetSpriteTexture(spriteRenderer, new Texture2D(64, 32), false);
        F2UUIUtils.ChangeSpriteMaterial(sprite, "f2u/textures/cards/cards", true);
        Assert.Same(atlas, sprite.TextureAtlas);
        Assert.Equal(64, spriteRenderer.TextureAtlas.Material.mainTexture.width);
        // The mesh is held before the release so the test can check that it is destroyed once the
        // batcher has no sprites left.
        Mesh batchMesh = batcher.GetComponent<MeshFilter>().mesh;
        foreach (F2UBatchedSprite b in batched) b.Release();
        Engine.Frame();
        Assert.True(batchMesh == null);
        // Four users, minus the renderer and the two released batched sprites, leave 1, the
        // sprite. Destroying the sprite brings the count to 0, and the manager then builds a new
        // atlas from the same binary.
        Assert.Equal(1, atlas.ReferenceCount);
        UnityEngine.Object.DestroyImmediate(sprite.gameObject);
        Assert.Equal(0, atlas.ReferenceCount);
        Assert.NotSame(atlas, F2UTextureAtlasManager.Instance.GetTextureAtlasFromTextAsset(binary));
        // The material is named deck_hd, apart from the atlas, and must still be found through the
        // name the binary records.
        Media.Atlas("deck", 1, 40, 60, material: "deck_hd");
        Assert.NotNull(F2UTextureAtlasManager.Instance.GetTextureAtlasFromTextAsset((TextAsset)Resources.Load("f2u/textures/deck/deck", typeof(TextAsset))));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AClonedAtlasAddsSpritesAtItsTextureScale()
    {
        Media.Fresh();
        Media.Atlas("cards", 1, 40, 60);
        // Overwrites the image at half the size the binary names. This works only because nothing
        // has loaded the file yet: Resources keeps the first object made from a file until
        // UnloadAsset.
        Media.Write("f2u/textures/cards/cards.png", Media.Png(20, 30));
        F2UTextureAtlas atlas = F2UTextureAtlasManager.Instance.GetTextureAtlasFromTextAsset((TextAsset)Resources.Load("f2u/textures/cards/cards", typeof(TextAsset)));
        // The added sprite uses the binary's 40 x 60 pixel rect on a 20 x 30 image. The assertion
        // reads the original atlas, expecting the sprite added through the clone as its second
        // sprite, with the same UVs as the first.
        atlas.Clone().AddSprite(new F2UTextureAtlasSprite(new Rect(0, 0, 40, 60), false));
        Assert.Equal(atlas.Sprites[0].uvs, atlas.Sprites[1].uvs);
    }

    [Fact]
    public void CompressedTexturesCountTheirBitsPerPixel()
    {
        // 1024 x 1024 pixels at 4 bits each is 524288 bytes, which is 0.5 of 1048576. The 8-bit
        // format gives 1.
        Assert.Equal(0.5f, F2UTextureUtils.GetTextureMegabytes(new Texture2D(1024, 1024, TextureFormat.ETC_RGB4, false)));
        Assert.Equal(0.5f, F2UTextureUtils.GetTextureMegabytes(new Texture2D(1024, 1024, TextureFormat.ATC_RGB4, false)));
        Assert.Equal(1f, F2UTextureUtils.GetTextureMegabytes(new Texture2D(1024, 1024, TextureFormat.ATC_RGBA8, false)));
    }
}

public class F2UTextTests
{
    /// <summary>
    /// Each character is one quad of four vertices, and this takes the x of each quad's first
    /// vertex, in mesh order.
    /// </summary>
    static float[] Xs(F2UText text)
    {
        Vector3[] vertices = text.GetComponent<MeshFilter>().mesh.vertices;
        float[] xs = new float[vertices.Length / 4];
        for (int i = 0; i < xs.Length; i++) xs[i] = vertices[i * 4].x;
        return xs;
    }

    [Fact]
    public void TextIsLaidOutWithABitmapFontAStyleAndAUnityFontFromATextBinary()
    {
        Media.Fresh();
        // A and V are 30 wide and advance 30; the space is 0 wide but also advances 30. A followed
        // by V kerns by -6 pixels.
        Media.Font("Sans_18", new[] { 'A', 30, 30, 'V', 30, 30, ' ', 0, 30 }, new[] { 'A', 'V', -6 });
        Media.Write("f2u/xmls/stylesheet/style_sheet.xml", System.Text.Encoding.UTF8.GetBytes("<StyleSheet><F2UText><title color=\"1,1,1,1\" useColorGradient=\"true\" " +
            "bottomGradientColor=\"1,0,0,1\" anchor=\"UpperLeft\" kerning=\"true\" size=\"0.3,0.5\" overflowType=\"NewLine\"/></F2UText></StyleSheet>"));
        F2UText text = F2UUIUtils.NewF2UText();
        text.FontTextAsset = (TextAsset)Resources.Load("f2u/fonts/Sans_18/Sans_18", typeof(TextAsset));
        text.StyleKey = "title";
        F2UStyleSheetManager.Instance.ApplyStyle(text);
        text.Text = "AV AV";

        Assert.Equal("Sans18", text.Font.fontName);
        Assert.Equal(2, text.TextLines.Count);
        float px = F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE;
        // The 0.3-wide box anchored UpperLeft starts at -0.15. V follows A by 30 - 6 = 24 pixels.
        // The second line opens with the space, so its A sits at 30 and its V at 30 + 24 = 54.
        Assert.Equal(new[] { -0.15f, -0.15f + 24 * px, -0.15f, -0.15f + 30 * px, -0.15f + 54 * px }, Xs(text), new FloatComparer());
        Color[] colors = text.GetComponent<MeshFilter>().mesh.colors;
        Assert.Contains(new Color(1f, 0f, 0f, 1f), colors);
        Assert.Contains(Color.white, colors);
        text.Kerning = false;
        text.LetterSpacing = 3 * px;
        text.ShadowColor = new Color(0f, 0f, 0f, 1f);
        text.ApplyShadow = true;
        text.Anchor = TextAnchor.UpperRight;
        float[] right = { 0.15f - 63 * px, 0.15f - 30 * px, 0.15f - 96 * px, 0.15f - 63 * px, 0.15f - 30 * px };
        // With UpperRight, kerning off and 3 pixels of spacing, characters step 33 and each quad
        // ends 30 after its start. V starts at 0.15 - 30 and A at 0.15 - 63. The second line's
        // space starts at -96. The shadow's five quads come first, hence the skip of 5.
        Assert.Equal(right, Xs(text).AsSpan(5).ToArray(), new FloatComparer());
        // Each shadow quad is expected 0.01 to the right of its character.
        Assert.Equal(right[0] + 0.01f, Xs(text)[0], 4);
        Assert.Contains(new Color(0f, 0f, 0f, 1f), text.GetComponent<MeshFilter>().mesh.colors);

        // An empty .ttf file is enough for Resources to give a Font. The note binary names Serif,
        // so the text is expected to use a dynamic font.
        Media.Write("f2u/fonts/Serif/Serif.ttf", new byte[0]);
        Media.Write("f2u/texts/note.bytes", Media.Bin((byte)137, (byte)'F', (byte)'P', (byte)'S', 1, 0, 300f, 60f, 2, 0, 0f, 0f, 20f, 0f, 0f, 0f, 0f, "AA AA", "Serif"));
        F2UText note = F2UUIUtils.NewF2UText();
        F2UTextBinaryReader.ReadTextFromPath(note, "f2u/texts/note");
        note.UpdateText();
        Assert.Equal(F2UFont.FontType.DynamicFont, note.FontType);
        Assert.Equal(1.002f, note.Size.x, 4);
        // The 300-pixel box becomes 1.002 wide, and "AA AA" gives five quads, the space included.
        Assert.Equal(5, Xs(note).Length);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void StyleVectorsAndColorsKeepTheirFractionsUnderADecimalCommaCulture()
    {
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE uses the comma as its decimal separator, so parsing "0.3,0.5" with the current
        // culture would misread it. The test expects two components, 0.3 and 0.5.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            F2UXMLTag style = new F2UXMLTag("title");
            style.SetStringAttribute("size", "0.3,0.5");
            style.SetColorAttribute("color", new Color(0.25f, 0.5f, 0.75f, 1f));
            Assert.Equal(new Vector3(0.3f, 0.5f, 0f), style.GetVectorAttribute("size", Vector3.zero));
            Assert.Equal(new Color(0.25f, 0.5f, 0.75f, 1f), style.GetColorAttribute("color", Color.white));
        }
        finally
        {
            // Restoring the culture keeps later code on this thread unaffected.
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    // Clamped with a shadow, each character's quad looks up its own character: a last line below the box hides only itself.
    [Fact]
    public void AClampedShadowedTextDrawsItsFirstLine()
    {
        Media.Fresh();
        Media.Font("Sans_18", new[] { 'A', 30, 30 }, new int[0]);
        F2UText text = F2UUIUtils.NewF2UText();
        text.ApplyShadow = true;
        text.Color = Color.white;
        text.FontTextAsset = (TextAsset)Resources.Load("f2u/fonts/Sans_18/Sans_18", typeof(TextAsset));
        text.Size = new Vector2(0.3f, 0.25f);
        text.Overflow = F2UText.OverflowType.Clamp;
        text.Anchor = TextAnchor.UpperLeft;
        text.SaveCharInformation = true;
        text.Text = "A\n\n\n";
        // With the shadow drawn first, index 0 is the shadow of A and the middle index starts the
        // text's own quads. The last colour belongs to the lowest line, which falls below the
        // 0.25-high box.
        Color[] colors = text.GetComponent<MeshFilter>().mesh.colors;
        Assert.NotEqual(0f, colors[0].a);
        Assert.NotEqual(0f, colors[colors.Length / 2].a);
        Assert.Equal(0f, colors[colors.Length - 1].a);
    }

    [Fact]
    public void AFontReadFromBytesHasItsCharacters()
    {
        Media.Fresh();
        Media.Font("Sans_18", new[] { 'A', 30, 32 }, new int[0]);
        // Read straight from disk, bypassing Resources.
        byte[] bytes = File.ReadAllBytes(Path.Combine(Media.Root, "f2u/fonts/Sans_18/Sans_18.bytes"));
        F2UFont font = F2UFontBinaryReader.ReadFont(bytes);
        Assert.Equal(32f * F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE, font.GetFontChar('A').xAdvance, 4);
        // Without kerning pairs the kerning block may be left out.
        Assert.NotNull(F2UFontBinaryReader.ReadFont(bytes.AsSpan(0, bytes.Length - 5).ToArray()).GetFontChar('A'));
    }

    class FloatComparer : IEqualityComparer<float>
    {
        /// <summary>
        /// Floats count as equal when within 1e-4 of each other.
        /// </summary>
        public bool Equals(float a, float b) { return Math.Abs(a - b) < 1e-4f; }
        /// <summary>
        /// A constant hash sends every pair to Equals. A real hash could separate values that lie
        /// within the tolerance.
        /// </summary>
        public int GetHashCode(float f) { return 0; }
    }
}

public class F2ULocalizationTests
{
    [Fact]
    public void TheCurrentLanguageGivesTextsTexturesSoundsAndFontsAndIsKept()
    {
        Media.Fresh();
        string es = "f2u/localization/es";
        // The key greeting maps to Hola with the style key title. The other three files map a name
        // to a path under the Spanish folder.
        Media.Write(es + "/xmls/texts.xml", System.Text.Encoding.UTF8.GetBytes("<Texts><greeting text=\"Hola\" styleKey=\"title\"/></Texts>"));
        Media.Write(es + "/xmls/textures.xml", System.Text.Encoding.UTF8.GetBytes("<Textures><cards path=\"" + es + "/textures/cards/cards\"/></Textures>"));
        Media.Write(es + "/xmls/sounds.xml", System.Text.Encoding.UTF8.GetBytes("<Sounds><tap path=\"" + es + "/sounds/tap\"/></Sounds>"));
        Media.Write(es + "/xmls/fonts.xml", System.Text.Encoding.UTF8.GetBytes("<Fonts><Sans_18 path=\"" + es + "/fonts/Sans_18\"/></Fonts>"));
        Media.Write(es + "/sounds/tap.wav", new byte[8]);
        Media.Atlas("cards", 2, 40, 60);
        // The same atlas name with three frames under the Spanish folder, against two frames in
        // the default one.
        Media.Atlas("cards", 3, 40, 60, es + "/textures");
        F2ULocalizationManager localization = F2ULocalizationManager.Instance;

        localization.CurrentLanguage = "es";
        try
        {
            F2UText text = F2UUIUtils.NewF2UText();
            text.Text = "greeting";
            localization.LocalizeF2UText(text);
            Assert.Equal("Hola", text.Text);
            Assert.Equal("title", text.StyleKey);
            Assert.Equal("missing", localization.LocalizeText("missing"));
            // The chosen language is expected to be stored at once in PlayerPrefs.
            Assert.Equal("es", PlayerPrefs.GetString("CurrentLanguageKey"));
            Assert.Equal(es + "/fonts/Sans_18", localization.LocalizeFont("Sans_18"));
            // No f2u/sounds/tap.wav is written, so a clip can only come through the Spanish
            // sounds.xml.
            Assert.NotNull(F2USoundManager.LoadAudioClip("f2u/sounds/tap"));
            F2UTextureAtlas atlas = F2UTextureAtlasManager.Instance.GetTextureAtlasFromTextAsset((TextAsset)Resources.Load("f2u/textures/cards/cards", typeof(TextAsset)));
            Assert.True(atlas.IsLocalized);
            // Loading the default cards binary is expected to give the Spanish atlas with its
            // three frames.
            Assert.Equal(3, atlas.Sprites.Count);
            Assert.Same(Resources.Load(es + "/textures/cards/cards", typeof(Material)), atlas.SourceMaterial);
            Assert.Empty(Engine.Exceptions);
        }
        finally
        {
            // The language is put back in finally because it persists in PlayerPrefs beyond this
            // test.
            localization.CurrentLanguage = F2UBuildSettings.Instance.DefaultLanguage;
        }
        Assert.Equal("en", PlayerPrefs.GetString("CurrentLanguageKey"));
    }
}

public class F2USoundTests
{
    [Fact]
    public void SoundsPlayByNameThroughGroupsAndChannelsByPriorityAndMuteIsKept()
    {
        Media.Fresh();
        foreach (string name in new[] { "a", "b", "c" }) Media.Write("f2u/sounds/" + name + ".wav", new byte[8]);
        F2USoundManager sounds = F2UUIUtils.NewF2USoundManager();
        List<string> done = new List<string>();

        sounds.PlaySFX("f2u/sounds/a");
        sounds.PlaySound("f2u/sounds/b");
        // The test expects a low-priority request to be refused, with null, while a and b play.
        Assert.Null(sounds.PlaySound("f2u/sounds/c", F2USoundManager.DEFAULT_SOUND_GROUP_NAME, F2USoundChannel.Priorities.Low));
        Assert.Equal(new[] { "a", "b" }, Media.Playing());
        sounds.PlaySound("f2u/sounds/c", F2USoundManager.DEFAULT_SOUND_GROUP_NAME, F2USoundChannel.Priorities.Highest);
        sounds.PlaySoundScript("f2u/sounds/a,f2u/sounds/b", F2USoundManager.SFX_SOUND_GROUP_NAME, F2USoundChannel.Priorities.Normal, c => done.Add("script"));
        // The highest-priority c is expected to take a channel, and the script starts with its
        // first clip, a.
        Assert.Equal(new[] { "a", "a", "c" }, Media.Playing());
        Engine.Run(1.1f);
        Assert.Equal(new[] { "b" }, Media.Playing());
        Engine.Run(1f);
        Assert.Equal(new[] { "script" }, done);
        UnityEngine.Object.DestroyImmediate(F2UUIUtils.NewF2USoundManager().gameObject);
        // Destroying a second manager is expected to leave the first one as Instance.
        Assert.Same(sounds, F2USoundManager.Instance);

        sounds.GeneralVolume = 0.3f;
        sounds.IsMuted = true;
        // Saving before the reset lets the volume and mute come back in the new manager.
        PlayerPrefs.Save();
        Engine.Reset();
        sounds = F2UUIUtils.NewF2USoundManager();
        Assert.True(sounds.IsMuted);
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("GlobalVolume"));
        Assert.All(sounds.GetComponents<AudioSource>(), source => Assert.True(source.mute));
        Assert.Empty(Engine.Exceptions);
    }
}

public class F2UMusicTests
{
    [Fact]
    public void TheBackgroundClipFadesInAndOutAtItsKeptVolume()
    {
        Media.Fresh();
        Media.Write("f2u/sounds/theme.wav", new byte[8]);
        // The kept volume is set before the manager is first fetched, and the fade-in is expected
        // to end at 0.4 rather than at 1.
        PlayerPrefs.SetFloat("MusicVolume", 0.4f);
        F2UMusicManager music = F2UMusicManager.Instance;
        AudioSource source = music.GetComponent<AudioSource>();
        List<string> done = new List<string>();

        music.FadeIn(0.1f, (AudioClip)Resources.Load("f2u/sounds/theme", typeof(AudioClip)), m => done.Add("in"));
        Assert.Equal(0f, source.volume);
        Engine.Frame();
        Assert.InRange(source.volume, 0.1f, 0.2f);
        Engine.Run(0.5f);
        Assert.Equal(0.4f, source.volume, 4);
        music.FadeOut(0.2f, m => done.Add("out"));
        Engine.Run(0.5f);
        Assert.Equal(0f, source.volume);
        // After fading out, the source keeps playing at volume 0 rather than stopping.
        Assert.True(source.isPlaying);
        Assert.Equal(new[] { "in", "out" }, done);

        music.Volume = 0.7f;
        // Saved so that the volume outlives the reset and is read back by the new instance.
        PlayerPrefs.Save();
        Engine.Reset();
        Assert.Equal(0.7f, F2UMusicManager.Instance.Volume);
        Assert.Empty(Engine.Exceptions);
    }
}

public class F2USceneLoadingTests
{
    [Fact]
    public void ScenesLoadSyncAsyncAdditiveAndBehindTheFadeTransition()
    {
        Media.Fresh();
        Engine.RegisterLevel("menu", () => new GameObject("menu_root"));
        Engine.RegisterLevel("game", () => new GameObject("game_root"));
        List<string> calls = new List<string>();
        F2USceneLoadingManager scenes = F2USceneLoadingManager.Instance;

        scenes.LoadScene("menu", false, false, s => calls.Add("menu loaded"));
        Engine.Run(0.5f);
        scenes.LoadScene("game", true, true, s => calls.Add("game loaded"), s => calls.Add("progress " + s.LoadingProgress));
        Engine.Run(0.5f);
        // The second load reports progress once, at 0, before it completes, and menu_root is kept
        // alongside game_root.
        Assert.Equal(new[] { "menu loaded", "progress 0", "game loaded" }, calls);
        Assert.Equal("menu", scenes.PreviousLoadedScene);
        Assert.NotNull(GameObject.Find("menu_root"));
        Assert.NotNull(GameObject.Find("game_root"));

        GameObject prefab = new GameObject("loading_transition");
        prefab.SetActive(false);
        // Labels fade_in at 0 and fade_out at 3, with actions at frames 2 and 5. The test expects
        // playback to end stopped on fade_out.
        prefab.AddComponent<F2UAnimation>().AnimationBinary = new TextAsset(Media.Animation(6, new object[] { 0, "fade_in", 3, "fade_out" },
            new object[] { 2, 0, 0, 5, 0, 0 }, new object[0]));
        prefab.AddComponent<F2ULoadingUIAnimationController>();
        Resources.AddAsset(F2UBuildSettings.Instance.LoadingTransitionPrefabPath, prefab);
        F2USceneLoadingUIManager.Instance.LoadScene("menu");
        F2UAnimation fade = F2ULoadingTransitionManager.Instance.AnimationController.Animation;
        Assert.Equal("fade_in", fade.GetCurrentLabel());
        Engine.Run(1f);
        Assert.Equal("fade_out", fade.GetCurrentLabel());
        Assert.False(fade.IsPlaying);
        Assert.Equal("menu", Application.loadedLevelName);
        // Loading menu through the transition is expected to unload game, unlike the earlier load,
        // which kept menu.
        Assert.True(GameObject.Find("game_root") == null);
        // The inner GotoFadeIn runs from the outer one's callback, so the final entry proves that
        // a second fade-in can be chained from within the first.
        F2ULoadingTransitionManager.Instance.AnimationController.GotoFadeIn(c => c.GotoFadeIn(d => calls.Add("faded in twice")));
        Engine.Run(1f);
        Assert.Equal("faded in twice", calls[calls.Count - 1]);
        Assert.Empty(Engine.Exceptions);
    }
}
