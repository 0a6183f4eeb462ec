/*
 * Keeps one shared controller that writes the same upper-cased message to a portrait and a
 * landscape text label. Other code reaches it through Instance, which falls back to a scene search
 * when Awake has not yet registered an object.
 */
using UnityEngine;

public class GRMessageController : MonoBehaviour
{
    #region Singleton.
    private static GRMessageController _instance = null;

    public static GRMessageController Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType<GRMessageController>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        // Only the first object to wake claims the shared slot; a later one leaves it unchanged.
        if(_instance == null)
        {
            _instance = this;
        }
    }
    #endregion

    [SerializeField]
    private F2UText _portraitMessageText;

    [SerializeField]
    private F2UText _landscapeMessageText;

    public void UpdateMessage(string message)
    {
        // Both labels always get the same text, so switching orientation shows the same message.
        _portraitMessageText.Text = message.ToUpper();
        _landscapeMessageText.Text = message.ToUpper();
    }

    public void ClearMessage()
    {
        UpdateMessage(string.Empty);
    }

    public void OnRotationChanged()
    {
    }
}
