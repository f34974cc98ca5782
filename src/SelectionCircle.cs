/*
 * The circle drawn under the finger on the cube: its fill shows the long-press progress and its
 * colour the selected path's.
 */
using UnityEngine;

public class SelectionCircle : MonoBehaviour
{
    public void SetFillAmountAndUpdate(float fillAmount, Color color)
    {
        var material = GetComponent<MeshRenderer>().material;
        material.SetFloat("_FillAmount", fillAmount);
        material.color = color;
    }
}
