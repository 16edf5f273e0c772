using UnityEngine;

public class ScreenManager : MonoBehaviour
{
    // The screen width the layout was made for.
    public float referenceWidth = 1080;

    private static ScreenManager _instance;

    public static ScreenManager Instance
    {
        get { return _instance; }
    }

    public float scale
    {
        get { return Screen.width / referenceWidth; }
    }

    void Awake()
    {
        _instance = this;
    }
}
