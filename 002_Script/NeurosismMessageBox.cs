/*
 * The box that offers the mini game during downloads; the login view sets its button's text.
 */
using UnityEngine;

public class NeurosismMessageBox : MonoBehaviour
{
    public UILabel m_kLblButton;

    public void SetLabelName(string text)
    {
        m_kLblButton.text = text;
    }
}
