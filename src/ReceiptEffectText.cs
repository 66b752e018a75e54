/*
 * Holds the Text component that displays an effect's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReceiptEffectText : MonoBehaviour
{
    public Text effectName;
}
