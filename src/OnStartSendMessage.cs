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
		// Nothing is sent without a function name; an unset target falls back to this object.
		if (string.IsNullOrEmpty(this.functionName))
		{
			return;
		}
		
		if (this.target == null)
		{
			this.target = base.gameObject;
		}
		
		if (this.includeChildren)
		{
			// GetComponentsInChildren includes the target itself, so it receives the message too.
			// The sender object is passed as the argument and missing receivers are ignored.
			Transform[] componentsInChildren = this.target.GetComponentsInChildren<Transform>();
			int i = 0;
			int count = componentsInChildren.Length;
			while (i < count)
			{
				Transform transform = componentsInChildren[i];
				transform.gameObject.SendMessage(this.functionName, base.gameObject, SendMessageOptions.DontRequireReceiver);
				i++;
			}
		}
		else
		{
			this.target.SendMessage(this.functionName, base.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
