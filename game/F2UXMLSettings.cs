/*
 * Wraps a Settings XML element made of named groups, each holding setting tags whose value
 * attribute carries the data, and offers typed getters and setters. On construction, the XML comes
 * from PlayerPrefs or a file under the persistent data path when the save mode has stored data;
 * otherwise it comes from the given resource path. Setters change the tree in memory and then save
 * all of it under the storage key through the same save mode. ResetDefaults deletes the stored
 * copy and reloads, so the resource version applies again. Getters return the given default when
 * the loaded XML, the group or the setting is missing.
 */
using UnityEngine;
using System.IO;
using System;


public class F2UXMLSettings
{
    /// <summary>
    /// With DontSave, Save only logs an error; FileSystem and PlayerPrefs both use the storage key
    /// to find stored data.
    /// </summary>
    public enum SaveMode
    {
        DontSave,
        FileSystem,
        PlayerPrefs
    }

    /// <summary>
    /// Group used for general settings, such as Version and DefaultLanguage in the build settings.
    /// </summary>
    public const string DEFAULT_SETTINGS_GROUP = "General";

    private const string MAIN_XML_TAG = "Settings";
    /// <summary>
    /// Every typed getter and setter reads or writes this one attribute on the setting's tag.
    /// </summary>
    private const string VALUE_TAG_ATTRIBUTE = "value";

    private string _resourceXMLPath;
    private F2UXMLTag _settingTag;
    private string _storageKey;
    private SaveMode _saveMode;

    /// <summary>
    /// LoadXML is virtual and runs here, so a subclass override runs before that subclass's
    /// constructor body.
    /// </summary>
    protected F2UXMLSettings(string resourceXMLPath, string storageKey = null, SaveMode saveMode = SaveMode.DontSave)
    {
        _resourceXMLPath = resourceXMLPath;
        _storageKey = storageKey;
        _saveMode = saveMode;

        LoadXML();
    }

    protected virtual string FilePath
    {
        get
        {
            if (_saveMode != SaveMode.FileSystem)
            {
                return null;
            }

            // Key "options" gives <persistentDataPath>/options.xml.
            return Path.Combine(Application.persistentDataPath, _storageKey + ".xml");
        }
    }

    public F2UXMLTag SettingTag
    {
        get { return _settingTag; }
    }

    protected virtual void LoadXML()
    {
        // Cleared first so that a failed load leaves no settings and every getter returns its
        // default.
        _settingTag = null;

        F2UXML xml = null;

        // Sources are tried in this order: stored PlayerPrefs string, stored file, then the
        // bundled resource; stored data is used only when it exists for the current save mode.
        if (_saveMode == SaveMode.PlayerPrefs && PlayerPrefs.HasKey(_storageKey))
        {
            xml = new F2UXML(PlayerPrefs.GetString(_storageKey));

            F2ULogManager.F2ULog("Setting file loaded PlayerPrefs key = " + _storageKey, F2ULogManager.Type.Notice);
        }
        else if (_saveMode == SaveMode.FileSystem && File.Exists(FilePath))
        {
            xml = new F2UXML();
            xml.LoadFromFile(FilePath);
        }
        else if (_resourceXMLPath != null)
        {
            TextAsset xmlAsset = F2UAssetsUtils.LoadAssetAtPath<TextAsset>(_resourceXMLPath + ".xml", true);

            if (xmlAsset != null)
            {
                xml = new F2UXML(xmlAsset);
            }
            else
            {
                F2ULogManager.F2ULog("Settings xml wasn't found at path = '" + _resourceXMLPath + "'", F2ULogManager.Type.Error);
            }
        }

        if(xml != null)
        {
            // Only the Settings child of the root is kept.
            _settingTag = xml.Children[MAIN_XML_TAG];
        }
    }

    #region Setting Group Methods
    protected virtual bool HasSettingGroup(string settingGroup)
    {
        // False when nothing was loaded, which keeps every lookup below away from a null tree.
        return _settingTag != null && _settingTag.Children.ContainsKey(settingGroup);
    }

    public virtual bool HasSetting(string settingGroup, string settingName)
    {
        return HasSettingGroup(settingGroup) && _settingTag.Children[settingGroup].Children.ContainsKey(settingName);
    }

    /// <summary>
    /// No checks here: callers confirm the group exists first, as GetSetting and SetSetting do.
    /// </summary>
    protected virtual F2UXMLTag GetSettingGroup(string settingGroup)
    {
        return _settingTag.Children[settingGroup];
    }
    #endregion

    public virtual F2UXMLTag GetSetting(string settingGroup, string settingName)
    {
        if (HasSetting(settingGroup, settingName))
        {
            F2UXMLTag settingsGroup = GetSettingGroup(settingGroup);
            return settingsGroup.Children[settingName];
        }

        return null;
    }

    /// <summary>
    /// Sets the setting and saves the settings.
    /// </summary>
    /// <param name="settingGroup">Setting group.</param>
    /// <param name="value">Value.</param>
    public virtual void SetSetting(string settingGroup, F2UXMLTag value)
    {
        // With no loaded XML, an empty Settings root is created so setters can start from nothing.
        if (_settingTag == null)
        {
            _settingTag = new F2UXMLTag(MAIN_XML_TAG);
        }

        #region Settings group
        if (HasSettingGroup(settingGroup))
        {
            F2UXMLTag group = GetSettingGroup(settingGroup);

            // A tag whose name already exists is not added again. The Set* shortcuts pass that
            // same existing tag after editing it, so the change is already in the tree; a
            // different tag with an existing name is ignored.
            if (!group.Children.ContainsKey(value.Name))
            {
                group.AddChild(value);
            }
        }
        else
        {
            F2UXMLTag group = new F2UXMLTag(settingGroup);
            group.AddChild(value);

            _settingTag.AddChild(group);
        }
        #endregion

        // Each call writes the whole tree, so several changes mean several saves.
        Save();
    }

    protected virtual void Save()
    {
        // DontSave instances keep changes in memory only.
        if (_saveMode == SaveMode.DontSave)
        {
            F2ULogManager.F2ULog("Unable to save settings. Save mode is currently dont save.", F2ULogManager.Type.Error);
            return;
        }

        if (_storageKey != null)
        {
            F2UXML xml = new F2UXML();
            // The Settings element is wrapped in a new root, matching the shape LoadXML reads
            // back.
            xml.AddChild(_settingTag);

            if (_saveMode == SaveMode.PlayerPrefs)
            {
                xml.SaveToPlayerPrefs(_storageKey);
            }
            else
            {
                FileInfo info = new FileInfo(FilePath);
                // The folder under the persistent data path is created if needed before writing.
                DirectoryInfo directory = new DirectoryInfo(info.DirectoryName);
                if (!directory.Exists)
                {
                    directory.Create();
                }
                F2ULogManager.F2ULog("Saving settings file = " + info.FullName, F2ULogManager.Type.Notice);
                xml.SaveToFile(info.FullName);
            }
        }
        else
        {
            F2ULogManager.F2ULog("Unable to save settings. Storage Key has not been specified. Please define the Storage Key.", F2ULogManager.Type.Error);
        }
    }

    public virtual void ResetDefaults()
    {
        if (_storageKey != null)
        {
            // DontSave has no case here: nothing is deleted, but the XML is still reloaded from
            // the resource, dropping changes made in memory.
            switch (_saveMode)
            {
                case SaveMode.PlayerPrefs:
                    F2ULogManager.F2ULog("Deleting setting Player Prefs Key = " + _storageKey, F2ULogManager.Type.Notice);
                    PlayerPrefs.DeleteKey(_storageKey);
                    // Writes the deletion to disk at once.
                    PlayerPrefs.Save();
                    break;
                case SaveMode.FileSystem:
                    FileInfo info = new FileInfo(FilePath);
                    if (info.Exists)
                    {
                        info.Delete();
                    }
                    break;
            }

            // With the stored copy gone, LoadXML falls back to the resource.
            LoadXML();
        }
        else
        {
            F2ULogManager.F2ULog("Unable to reset defaults. Storage Key has not been specified. Please define the Storage Key.", F2ULogManager.Type.Error);
        }
    }

    #region Settings Shortcuts
    public virtual string GetStringSetting(string settingGroup, string settingName, string defaultValue = null)
    {
        F2UXMLTag setting = GetSetting(settingGroup, settingName);

        // The default applies when the setting is missing and is also passed as the attribute
        // fallback.
        return setting != null ? setting.GetStringAttribute(VALUE_TAG_ATTRIBUTE, defaultValue) : defaultValue;
    }

    public virtual int GetIntSetting(string settingGroup, string settingName, int defaultValue = 0)
    {
        F2UXMLTag setting = GetSetting(settingGroup, settingName);

        return setting != null ? setting.GetIntAttribute(VALUE_TAG_ATTRIBUTE, defaultValue) : defaultValue;
    }

    public virtual bool GetBoolSetting(string settingGroup, string settingName, bool defaultValue = false)
    {
        F2UXMLTag setting = GetSetting(settingGroup, settingName);

        return setting != null ? setting.GetBoolAttribute(VALUE_TAG_ATTRIBUTE, defaultValue) : defaultValue;
    }

    public virtual float GetFloatSetting(string settingGroup, string settingName, float defaultValue = 0)
    {
        F2UXMLTag setting = GetSetting(settingGroup, settingName);

        return setting != null ? setting.GetFloatAttribute(VALUE_TAG_ATTRIBUTE, defaultValue) : defaultValue;
    }

    public virtual Color GetColorSetting(string settingGroup, string settingName, Color defaultValue)
    {
        F2UXMLTag setting = GetSetting(settingGroup, settingName);

        return setting != null ? setting.GetColorAttribute(VALUE_TAG_ATTRIBUTE, defaultValue) : defaultValue;
    }

    public virtual Vector3 GetVectorSetting(string settingGroup, string settingName, Vector3 defaultValue)
    {
        F2UXMLTag setting = GetSetting(settingGroup, settingName);

        return setting != null ? setting.GetVectorAttribute(VALUE_TAG_ATTRIBUTE, defaultValue) : defaultValue;
    }

    public virtual object GetEnumSetting(string settingGroup, string settingName, object defaultValue)
    {
        F2UXMLTag setting = GetSetting(settingGroup, settingName);

        // Returns object; callers cast to their enum type, as F2UBuildSettings does.
        return setting != null ? setting.GetEnumAttribute(VALUE_TAG_ATTRIBUTE, defaultValue) : defaultValue;
    }

    public virtual void SetStringSetting(string settingGroup, string settingName, string value)
    {
        // An existing tag is edited in place, otherwise a new tag with the setting's name is made;
        // SetSetting then adds it if needed and saves.
        F2UXMLTag setting = HasSetting(settingGroup, settingName) ? GetSetting(settingGroup, settingName) : new F2UXMLTag(settingName);
        setting.SetStringAttribute(VALUE_TAG_ATTRIBUTE, value);

        SetSetting(settingGroup, setting);
    }

    public virtual void SetIntSetting(string settingGroup, string settingName, int value)
    {
        F2UXMLTag setting = HasSetting(settingGroup, settingName) ? GetSetting(settingGroup, settingName) : new F2UXMLTag(settingName);
        setting.SetIntAttribute(VALUE_TAG_ATTRIBUTE, value);

        SetSetting(settingGroup, setting);
    }

    public virtual void SetBoolSetting(string settingGroup, string settingName, bool value)
    {
        F2UXMLTag setting = HasSetting(settingGroup, settingName) ? GetSetting(settingGroup, settingName) : new F2UXMLTag(settingName);
        setting.SetBoolAttribute(VALUE_TAG_ATTRIBUTE, value);

        SetSetting(settingGroup, setting);
    }

    public virtual void SetFloatSetting(string settingGroup, string settingName, float value)
    {
        F2UXMLTag setting = HasSetting(settingGroup, settingName) ? GetSetting(settingGroup, settingName) : new F2UXMLTag(settingName);
        setting.SetFloatAttribute(VALUE_TAG_ATTRIBUTE, value);

        SetSetting(settingGroup, setting);
    }

    public virtual void SetColorSetting(string settingGroup, string settingName, Color value)
    {
        F2UXMLTag setting = HasSetting(settingGroup, settingName) ? GetSetting(settingGroup, settingName) : new F2UXMLTag(settingName);
        setting.SetColorAttribute(VALUE_TAG_ATTRIBUTE, value);

        SetSetting(settingGroup, setting);
    }

    public virtual void SetVectorSetting(string settingGroup, string settingName, Vector3 value)
    {
        F2UXMLTag setting = HasSetting(settingGroup, settingName) ? GetSetting(settingGroup, settingName) : new F2UXMLTag(settingName);
        setting.SetVectorAttribute(VALUE_TAG_ATTRIBUTE, value);

        SetSetting(settingGroup, setting);
    }

    public virtual void SetEnumSetting(string settingGroup, string settingName, object value)
    {
        F2UXMLTag setting = HasSetting(settingGroup, settingName) ? GetSetting(settingGroup, settingName) : new F2UXMLTag(settingName);
        setting.SetEnumAttribute(VALUE_TAG_ATTRIBUTE, value);

        SetSetting(settingGroup, setting);
    }
    #endregion Setting Shortcuts
}
