/*
 * Moves an on-screen marker toward the canvas edge in the direction of a target, rechecking every
 * half second. On each axis the marker goes to -1 or 1 when the target is beyond the xM or yM
 * margin, or to a clamped share of the normalized direction when it is inside that margin. The
 * result is scaled to the canvas half-size and tweened into place. The marker fades out when the
 * target is inside both margins and fades back in once it leaves them.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PlayerIndicator : MonoBehaviour
{
	public Transform target;
	public PlayerController player;
	public Image frame, image;
	public PhotonPlayer photonPlayer;

    private RectTransform myTransform;
    private float edgeX, edgeY;
    public float xM, yM;

    private Vector2 pos, posNormalize;
    private bool hidden;

    private float elapsed;

    private void Start()
    {
        myTransform = GetComponent<RectTransform>();
        // Half the canvas width minus a 17-unit inset; a 1920-wide canvas gives 943.
        edgeX = GameController.instance.hud.canvasRect.sizeDelta.x / 2f - 17f;
        edgeY = GameController.instance.hud.canvasRect.sizeDelta.y / 2f - 17f;
        frame.enabled = true;
        image.enabled = true;
	}

	private void Update()
	{
        if (target == null || player == null)
        {
            MakeActive(false);
            return;
        }

        elapsed += Time.deltaTime;
        if (elapsed < 0.5f)
            return;

        elapsed = 0f;

        //Find the direction
        Vector2 dir = target.position - player.Position;
        bool goX = false;
        bool goY = false;

        if (dir.x < -xM)
            pos.x = -1;
        else if (dir.x > xM)
            pos.x = 1;
        else
            goX = true;

        if (dir.y < -yM)
            pos.y = -1;
        else if (dir.y > yM)
            pos.y = 1;
        else
        {
            if (goX)
            {
                frame.DOFade(0, 0.15f);
                image.DOFade(0, 0.15f);
                hidden = true;
                return;
            }
            else
                goY = true;
        }

        if (goX || goY)
        {
            Vector2 normal = dir.normalized;
            if (goX)
            {
                // Scaling by 2.5 and then clamping lets the marker slide along the edge: normal.x
                // of 0.2 gives 0.5, while 0.4 or more saturates at 1.
                pos.x = normal.x * 2.5f;
                if (pos.x < -1f)
                    pos.x = -1f;
                else if (pos.x > 1f)
                    pos.x = 1f;
            }

            if (goY)
            {
                pos.y = normal.y * 2.5f;
                if (pos.y < -1f)
                    pos.y = -1f;
                else if (pos.y > 1f)
                    pos.y = 1f;
            }
        }

        if (hidden)
        {
            hidden = false;
            frame.DOFade(1, 0.15f);
            image.DOFade(1, 0.15f);
        }

        pos.x *= edgeX;
        pos.y *= edgeY;
        myTransform.DOAnchorPos(pos, 0.25f);

        // Shakes the marker while the tracked player's dead property is 1.
        if ((int)photonPlayer.customProperties["dead"] == 1)
            myTransform.DOShakeScale(0.35f, 1f, 10, 90f);
	}

	public void MakeActive(bool active)
	{
		gameObject.SetActive(active);
	}

	public bool IsActive => gameObject.activeInHierarchy;
}
