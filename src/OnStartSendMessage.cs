/*
 * At Start, sends the named message with this object as argument to the target or every transform
 * under it; an empty name sends nothing, a null target means this object, and missing receivers
 * are ignored.
 */
using UnityEngine;

public class OnStartSendMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	public bool includeChildren;

	private void Start()
	{
		Send();
	}

	private void Send()
	{
		if (string.IsNullOrEmpty(functionName))
		{
			return;
		}
		
		if (target == null)
		{
			target = gameObject;
		}
		
		if (includeChildren)
		{
			foreach (Transform child in target.GetComponentsInChildren<Transform>())
			{
				child.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
