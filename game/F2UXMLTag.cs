using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// 
/// A helper class for reading and writing xml files.  Use LoadFromNode() and SaveToNode()
/// to read and write to xml files used in the FreePlay library.
/// 
/// </summary>
public class F2UXMLTag
{
    public const char SEPARATOR = ',';

    private string _name;

    private Dictionary<string, F2UXMLTag> _children = new Dictionary<string, F2UXMLTag>();

    private Dictionary<string, string> _attributes = new Dictionary<string, string>();

    // Consumers may want to access more than one child node with the same name.  We need
    // to be able to handle that and return a list of children with the same name.
    private Dictionary<string, List<F2UXMLTag>> _childrenList = new Dictionary<string, List<F2UXMLTag>>();

    // the text of the node.  This seems to be the actual data that the node holds.
    private string _text = String.Empty;

    // Most uses of this class will not need comments since it's primarily used for game
    // content.  The main reason to have comments is to support levels which are edited
    // consumers to this library can add comments to their levels.  Any comments written to
    // the XML file will be placed directly above this node when it is written to an XML file.
    private List<string> _comments = new List<string>();

    public F2UXMLTag()
    {
    }

    public F2UXMLTag(string name)
    {
        _name = name;
    }

    public F2UXMLTag(string name, string text)
    {
        _name = name;
        _text = text;
    }

    public F2UXMLTag(XmlNode xmlNode)
        : this()
    {
        LoadFromNode(xmlNode);
    }

    public Dictionary<string, F2UXMLTag> Children
    {
        get { return _children; }
    }

    public Dictionary<string, string> Attributes
    {
        get { return _attributes; }
    }

    public string Text
    {
        get { return _text; }
        set { _text = value; }
    }

    public List<string> Comments
    {
        get { return _comments; }
    }

    public Dictionary<string, List<F2UXMLTag>> ChildrenList
    {
        // Builds the per-name lists lazily on each read: any name in _children without a list gets
        // one seeded with that first child, so the first child of a repeated name always sits at
        // index 0 of its list.
        get
        {
            // HACK: First, make copy of the children dictionary, so we can iterate through it and add them to
            // the _childrenList, because the dictionary can't be modified in foreach
            List<string> keysList = new List<string>(_children.Keys);
            for (int i = 0; i < keysList.Count; ++i)
            {
                string name = keysList[i];

                if (!_childrenList.ContainsKey(name))
                {
                    F2UXMLTag firstChild = _children[name];
                    List<F2UXMLTag> newList = new List<F2UXMLTag> { firstChild };
                    _childrenList.Add(name, newList);
                }
            }
            return _childrenList;
        }
    }

    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

    public void LoadFromNode(XmlNode node)
    {
        _name = node.Name;

        LoadAttributes(node.Attributes);

        LoadChildren(node.ChildNodes);

        // if we didn't actually get child nodes then it's possible that there's text
        // in this node.
        if (_children.Count == 0 && _childrenList.Count == 0)
        {
            _text = node.InnerText;
        }
    }

    protected void LoadAttributes(XmlAttributeCollection attributeCollection)
    {
        if (attributeCollection != null)
        {
            for (int i = 0; i < attributeCollection.Count; i++)
            {
                XmlAttribute attribute = attributeCollection[i];

                // Add throws on a duplicate name, so loading twice into the same tag fails; XML
                // itself forbids duplicate attributes on one element.
                _attributes.Add(attribute.Name, attribute.Value);
            }
        }
    }

    protected void LoadChildren(XmlNodeList nodeList)
    {
        // A list of comments we're finding.  It is our assumption that a comment on one line
        // by itself should go with the next node.
        List<XmlNode> comments = new List<XmlNode>();

        // loop through our node list and add the child elements to our child dictionary
        for (int i = 0; i < nodeList.Count; i++)
        {
            XmlNode node = nodeList[i];

            // Comments collect until the next element; comments after the last element are never
            // attached and are dropped.
            if (node.NodeType == XmlNodeType.Comment)
            {
                comments.Add(node);
            }

            // we're explicitly ignoring any node coming back as 'xml' or '#text'.  Comment nodes
            // are collected above and attached to the next element instead.
            if (isValidNodeName(node.Name) && node.NodeType != XmlNodeType.Comment)
            {
                F2UXMLTag tag = new F2UXMLTag(node);

                AssignComments(tag, comments);
                comments.Clear();

                AddChild(tag);
            }
        }
    }

    /// <summary>
    /// 
    /// This routine assumes that the XmlNodes that it's taking in are Comments...
    /// 
    /// </summary>
    protected void AssignComments(F2UXMLTag tag, List<XmlNode> comments)
    {
        for (int i = 0; i < comments.Count; i++)
        {
            // Assumes every entry is an XmlComment; any other node type would make comment null
            // and the next line throw.
            XmlComment comment = comments[i] as XmlComment;

            string text = comment.InnerText;

            tag._comments.Add(text);
        }
    }

    protected void SaveToNode(XmlNode xmlNode, XmlDocument xmlDocument)
    {
        SaveAttributes(xmlNode, xmlDocument);

        SaveChildren(xmlNode, xmlDocument);

        // if we didn't actually get child nodes then it's possible that there's text
        // in this node.
        if (_text != String.Empty && _children.Count == 0 && _childrenList.Count == 0)
        {
            xmlNode.InnerText = _text;
        }
    }

    protected void SaveChildren(XmlNode xmlNode, XmlDocument xmlDocument)
    {
        // First, iterate through children that are not in lists
        List<string> keysList = new List<string>(_children.Keys);
        for (int i = 0; i < keysList.Count; ++i)
        {
            string name = keysList[i];
            // A name that has a list is skipped here and written in the second pass, because its
            // list also holds this same first child and writing both would duplicate it.
            if (!_childrenList.ContainsKey(name) && isValidNodeName(name))
            {
                F2UXMLTag tag = _children[name];

                XmlNode node = xmlDocument.CreateElement(name);

                tag.SaveToNode(node, xmlDocument);

                for (int commentIndex = 0; commentIndex < tag.Comments.Count; commentIndex++)
                {
                    XmlNode comment = xmlDocument.CreateComment(tag.Comments[commentIndex]);

                    // Comments are appended to the parent just before the element, so they come
                    // out directly above it, matching how LoadChildren attaches preceding comments
                    // to the next element.
                    xmlNode.AppendChild(comment);
                }

                xmlNode.AppendChild(node);
            }
        }

        // Second, iterate through child lists
        // HACK: But, first make a copy of child lists dictionary because apparently we cannot iterate through it and
        // change the collection.
        List<string> listKeysList = new List<string>(_childrenList.Keys);
        // Names with lists are written after all single children, so the saved order of elements
        // can differ from the order they were loaded or added in.
        for (int i = 0; i < listKeysList.Count; ++i)
        {
            string name = listKeysList[i];

            if (isValidNodeName(name))
            {
                List<F2UXMLTag> tagList = _childrenList[name];

                for (int tagIndex = 0; tagIndex < tagList.Count; tagIndex++)
                {
                    F2UXMLTag tag = tagList[tagIndex];

                    XmlNode node = xmlDocument.CreateElement(name);

                    tag.SaveToNode(node, xmlDocument);

                    for (int commentIndex = 0; commentIndex < tag.Comments.Count; commentIndex++)
                    {
                        XmlNode comment = xmlDocument.CreateComment(tag.Comments[commentIndex]);

                        xmlNode.AppendChild(comment);
                    }

                    xmlNode.AppendChild(node);
                }
            }
        }
    }

    private bool isValidNodeName(string nodeName)
    {
        return
            (
                nodeName != "#text" &&
                nodeName != "xml"
            );
    }

    protected void SaveAttributes(XmlNode xmlNode, XmlDocument xmlDocument)
    {
        List<string> attributeKeysList = new List<string>(_attributes.Keys);
        for (int i = 0; i < attributeKeysList.Count; ++i)
        {
            string name = attributeKeysList[i];
            string value = _attributes[name];

            XmlAttribute attribute = xmlDocument.CreateAttribute(name);
            attribute.InnerText = value;

            xmlNode.Attributes.Append(attribute);
        }
    }

    public void AddChild(F2UXMLTag newTag)
    {
        // consumers may want to access more than one child node with the same name.  We need
        // to be able to handle that and return a list of children with the same name.
        if (_children.ContainsKey(newTag.Name))
        {
            (ChildrenList[newTag.Name]).Add(newTag);
        }
        else
        {
            // Keyed by name, so two children named alike never overwrite each other; the second
            // and later ones only appear through ChildrenList.
            _children.Add(newTag.Name, newTag);
        }
    }

    public void AddComment(string comment)
    {
        _comments.Add(comment);
    }

    #region Getters

    public string GetStringAttribute(string attributeName, string defaultValue = null)
    {
        if (_attributes.ContainsKey(attributeName)) { return _attributes[attributeName]; }

        return defaultValue;
    }

    public int GetIntAttribute(string attributeName, int defaultValue = 0)
    {
        // Parse throws on malformed text instead of falling back to defaultValue; only a missing
        // attribute yields the default.
        if (_attributes.ContainsKey(attributeName)) { return Int32.Parse(_attributes[attributeName]); }

        return defaultValue;
    }

    public float GetFloatAttribute(string attributeName, float defaultValue = 0)
    {
        // Uses the invariant culture, as does SetFloatAttribute, so a decimal comma culture neither
        // misreads values saved elsewhere nor splits badly with the ',' separator.
        if (_attributes.ContainsKey(attributeName)) { return Single.Parse(_attributes[attributeName], CultureInfo.InvariantCulture); }

        return defaultValue;
    }

    public bool GetBoolAttribute(string attributeName, bool defaultValue = false)
    {
        if (_attributes.ContainsKey(attributeName)) { return bool.Parse(_attributes[attributeName]); }

        return defaultValue;
    }

    public object GetEnumAttribute(string attributeName, object defaultValue)
    {
        // The enum type comes from defaultValue, so it has no null default.
        if (_attributes.ContainsKey(attributeName)) { return Enum.Parse(defaultValue.GetType(), _attributes[attributeName]); }
        return defaultValue;
    }

    public Vector3 GetVectorAttribute(string attributeName, Vector3 defaultValue)
    {
        if (_attributes.ContainsKey(attributeName))
        {
            string values = _attributes[attributeName];

            // Missing trailing parts keep the default, e.g. "1,2" with default (0,0,5) gives
            // (1,2,5); an empty part such as "1,,3" throws in Parse.
            string[] valueStrings = values.Split(SEPARATOR);

            float x = (valueStrings.Length > 0 ? Single.Parse(valueStrings[0], CultureInfo.InvariantCulture) : defaultValue.x);
            float y = (valueStrings.Length > 1 ? Single.Parse(valueStrings[1], CultureInfo.InvariantCulture) : defaultValue.y);
            float z = (valueStrings.Length > 2 ? Single.Parse(valueStrings[2], CultureInfo.InvariantCulture) : defaultValue.z);

            return new Vector3(x, y, z);
        }
        return defaultValue;
    }

    public Color GetColorAttribute(string attributeName, Color defaultValue)
    {
        if (_attributes.ContainsKey(attributeName))
        {
            string values = _attributes[attributeName];

            string[] valueStrings = values.Split(SEPARATOR);

            float r = (valueStrings.Length > 0 ? Single.Parse(valueStrings[0], CultureInfo.InvariantCulture) : defaultValue.r);
            float g = (valueStrings.Length > 1 ? Single.Parse(valueStrings[1], CultureInfo.InvariantCulture) : defaultValue.g);
            float b = (valueStrings.Length > 2 ? Single.Parse(valueStrings[2], CultureInfo.InvariantCulture) : defaultValue.b);
            float a = (valueStrings.Length > 3 ? Single.Parse(valueStrings[3], CultureInfo.InvariantCulture) : defaultValue.a);

            return new Color(r, g, b, a);
        }
        return defaultValue;
    }

    #endregion

    #region Setters

    public void SetStringAttribute(string attributeName, string value) { _attributes[attributeName] = value; }

    public void SetIntAttribute(string attributeName, int value) { _attributes[attributeName] = value.ToString(); }

    public void SetFloatAttribute(string attributeName, float value) { _attributes[attributeName] = value.ToString(CultureInfo.InvariantCulture); }

    /// <summary>
    /// Lowercased to "true"/"false"; bool.Parse accepts either case, so reading back works.
    /// </summary>
    public void SetBoolAttribute(string attributeName, bool value) { _attributes[attributeName] = value.ToString().ToLower(); }

    public void SetEnumAttribute(string attributeName, object value) { _attributes[attributeName] = Enum.GetName(value.GetType(), value); }

    public void SetVectorAttribute(string attributeName, Vector3 value) { _attributes[attributeName] = value.x.ToString(CultureInfo.InvariantCulture) + SEPARATOR + value.y.ToString(CultureInfo.InvariantCulture) + SEPARATOR + value.z.ToString(CultureInfo.InvariantCulture); }

    public void SetColorAttribute(string attributeName, Color color) { _attributes[attributeName] = color.r.ToString(CultureInfo.InvariantCulture) + SEPARATOR + color.g.ToString(CultureInfo.InvariantCulture) + SEPARATOR + color.b.ToString(CultureInfo.InvariantCulture) + SEPARATOR + color.a.ToString(CultureInfo.InvariantCulture); }

    #endregion
}
