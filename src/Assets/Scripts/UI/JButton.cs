using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The game's button. It wraps the UnityEngine.UI.Button on its object (adding one if the object has none): a click, while the button is
// interactable and the UI takes input, runs the action set with SetAction. InvokeAction runs it from code.
public class JButton : MonoBehaviour
{
	private const float PULSE_SCALE = 0.06f;
	private const float PULSE_SPEED = 5f;

	[SerializeField] private Text label;

	private Button button;
	private UnityAction action;
	private bool pulse;

	public Button ButtonComponent
	{
		get
		{
			if (button == null)
			{
				button = GetComponent<Button>();
				if (button == null)
				{
					button = gameObject.AddComponent<Button>();
				}
				button.onClick.AddListener(OnClick);
			}
			return button;
		}
	}

	public Text Label { get { return label; } }

	public bool Interactable
	{
		get { return ButtonComponent.interactable; }
		set { ButtonComponent.interactable = value; }
	}

	public bool Pulse
	{
		set
		{
			pulse = value;
			if (!pulse)
			{
				transform.localScale = Vector3.one;
			}
		}
	}

	public void SetAction(UnityAction action)
	{
		this.action = action;
	}

	public void RemoveActions()
	{
		action = null;
	}

	public void InvokeAction()
	{
		if (action != null)
		{
			action();
		}
	}

	public void SetLabel(string text)
	{
		label.text = text;
	}

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}

	private void Awake()
	{
		button = ButtonComponent;
	}

	private void OnClick()
	{
		if (Interactable && UIInput.IsEnabled)
		{
			InvokeAction();
		}
	}

	private void Update()
	{
		if (pulse)
		{
			transform.localScale = Vector3.one * (1f + PULSE_SCALE * Mathf.Sin(Time.time * PULSE_SPEED));
		}
	}
}
