using UnityEngine;

/// <summary>
/// One ingredient slot of a craft receipt; ReceiptDealer sets the id, PopUpController shows its tooltip.
/// </summary>
public class ReceiptItem : MonoBehaviour
{
	public string id = string.Empty;
}
