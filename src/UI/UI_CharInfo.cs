/*
 * Shows GameController's uid in its text at Start and again whenever SetUID is called.
 */
using UnityEngine;
using TMPro;

public class UI_CharInfo : MonoBehaviour
{
    public TextMeshProUGUI uid;

    void Start()
    {
        SetUID();
    }

    public void SetUID()
    {
        uid.text = GameController.instance.uid;
    }
}
