/*
 * Applies named styles from one XML style sheet, loaded once by a lazily created singleton. A
 * style is found under the StyleSheet root, then under the component's runtime type name, then
 * under its style key. The style's tag sets the component's own attributes and may override local
 * position, rotation and scale. The matching animated updates are then turned off so animation
 * does not overwrite those values.
 */
using System;
using UnityEngine;

public class F2UStyleSheetManager
{
    private static F2UStyleSheetManager _instance;

    private F2UXML _styleSheetXML;

    private F2UStyleSheetManager()
    {
        TextAsset styleSheetText = F2UAssetsUtils.LoadAssetAtPath<TextAsset>("f2u/xmls/stylesheet/style_sheet.xml");
        if (styleSheetText != null)
        {
            _styleSheetXML = new F2UXML(styleSheetText);
        }
        else
        {
            // With no sheet, _styleSheetXML stays null and every ApplyStyle call does nothing.
            F2ULogManager.F2ULog("Style Sheet xml wasn't found at resources path = 'f2u/xmls/stylesheet/style_sheet'", 
                F2ULogManager.Type.Warning, 
                null);
        }
    }


    public static F2UStyleSheetManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new F2UStyleSheetManager();
            }

            return _instance;
        }
    }

    public void ApplyStyle(IF2UStylizedObject stylizedObject)
    {
        if (string.IsNullOrEmpty(stylizedObject.StyleKey) == false)
        {
            // GetType().Name is the concrete class name, so a subclass needs its own entry in the
            // sheet.
            F2UXMLTag componentTag = GetComponentTag(stylizedObject.GetType().Name);
            if (componentTag != null)
            {
                F2UXMLTag styleTag = GetStyleKeyTag(stylizedObject.StyleKey, componentTag);
                if (styleTag != null)
                {
                    stylizedObject.SetAttributesFromStyle(styleTag);
                    SetTransformFromStyle(stylizedObject.transform, styleTag);
                }
            }
        }
    }

    private F2UXMLTag GetComponentTag(string componentName)
    {
        if (_styleSheetXML != null)
        {
            F2UXMLTag styleSheetTag = _styleSheetXML.Children["StyleSheet"];
            return styleSheetTag.Children.ContainsKey(componentName) ? styleSheetTag.Children[componentName] : null;
        }
        return null;
    }

    private F2UXMLTag GetStyleKeyTag(string styleKey, F2UXMLTag componentTag)
    {
        return componentTag.Children.ContainsKey(styleKey) ? componentTag.Children[styleKey] : null;        
    }

    private void SetTransformFromStyle(Transform transform, F2UXMLTag styleTag)
    {
        IF2UAnimatedObject animatedComponent = F2UUIUtils.FindIAnimatedObject(transform, true);

        // Any one of the three attributes is enough to set the position and turn off position
        // animation.
        if (styleTag.Attributes.ContainsKey("xPos") ||
            styleTag.Attributes.ContainsKey("yPos") ||
            styleTag.Attributes.ContainsKey("zPos"))
        {
            Vector3 localPosition = transform.localPosition;
            // Position attributes missing from the tag keep their current value. Example: only
            // yPos 5 on (1, 2, 3) gives (1, 5, 3).
            localPosition.x = styleTag.GetFloatAttribute("xPos", localPosition.x);
            localPosition.y = styleTag.GetFloatAttribute("yPos", localPosition.y);
            localPosition.z = styleTag.GetFloatAttribute("zPos", localPosition.z);
            transform.localPosition = localPosition;
            animatedComponent.IsPositionUpdateDisabled = true;
        }

        if (styleTag.Attributes.ContainsKey("rotation"))
        {
            // Rotation and scale are each read as one vector attribute and replace the whole
            // vector.
            transform.localEulerAngles = styleTag.GetVectorAttribute("rotation", transform.localEulerAngles);
            animatedComponent.IsRotationUpdateDisabled = true;
        }

        if (styleTag.Attributes.ContainsKey("scale"))
        {
            transform.localScale = styleTag.GetVectorAttribute("scale", transform.localScale);
            animatedComponent.IsScaleUpdateDisabled = true;
        }
    }
}
