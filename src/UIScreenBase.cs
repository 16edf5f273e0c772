using UnityEngine;

public class UIScreenBase : MonoBehaviour
{
    public bool inputEnabled;
    public Color backgroundColor;

    public virtual void Update()
    {
    }

    // Runs when the screen is back from a level.
    public virtual void OnTransitionDone()
    {
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}
