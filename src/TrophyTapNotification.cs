/*
 * Shows the canvas group while the local Social user is not authenticated and hides it once they
 * are, checking again every frame.
 */
using UnityEngine;

public class TrophyTapNotification : MonoBehaviour
{
    public CanvasGroup Cg;
    // Update is called once per frame
    void Update()
    {
        if (UnityEngine.Social.localUser.authenticated)
        {
            Cg.alpha = 0f;
        }
        else
        {
            Cg.alpha = 1f;
        }
    }
}
