/*
 * Shows a fraction by setting its image's fillAmount, which Unity clamps to 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class Gauge : MonoBehaviour
{
    public Image fillImage;

    public void Fill(float amount)
    {
        fillImage.fillAmount = amount;
    }
}
