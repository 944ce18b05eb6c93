using System.Collections;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
[AddComponentMenu("Utilities/HUDFPS")]
public class FpsCounter : MonoBehaviour
{
	public float frequency = 0.5f;

	public int nbDecimal = 1;

	private Color color = Color.white;

	private string sFPS = string.Empty;

	private float accum;

	private int frames;

	private GUIStyle style;

	private UILabel _label;

	private void Awake()
	{
		this._label = base.GetComponent<UILabel>();
	}

	private void Start()
	{
		base.StartCoroutine(this.FPS());
	}

	private void Update()
	{
		// timeScale/deltaTime is this frame's rate; with timeScale at 0 it adds nothing.
		this.accum += Time.timeScale / Time.deltaTime;
		this.frames++;
		this._label.color = this.color;
		this._label.text = this.sFPS + " FPS";
	}

	private IEnumerator FPS()
	{
		for (;;)
		{
			// Mean of per-frame rates in the window, e.g. frames at 60, 30 and 30 give 40. Before the
			// first Update no frame is counted, and the rate reads 0.
			float fps = this.frames > 0 ? this.accum / this.frames : 0f;
			// Clamped so the format is f0 to f10; with nbDecimal 1, 40 shows as 40.0.
			this.sFPS = fps.ToString("f" + Mathf.Clamp(this.nbDecimal, 0, 10));
			if (fps < 15f)
			{
				this.color = Color.red;
			}
			else if (fps < 30f)
			{
				this.color = Color.yellow;
			}
			else
			{
				this.color = Color.green;
			}
			this.accum = 0f;
			this.frames = 0;
			yield return new WaitForSeconds(this.frequency);
		}
	}
}
