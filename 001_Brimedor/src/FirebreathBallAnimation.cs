/*
 * Moves a fireball along local X at Speed starting from StartX. Its Y scale grows from StartScale
 * to EndScale and its alpha fades in and then out over the trip. Past EndX the ball is destroyed
 * and its Dead event informs the owner.
 */
using UnityEngine;

public class FirebreathBallAnimation : PausableBehaviour
{
	public float Speed;
	public float StartScale;
	public float EndScale;
	public float FadeInPosition;
	public float FadeOutPosition;
	
	[HideInInspector]
	public float StartX;
	[HideInInspector]
	public float EndX;
	
	public event System.Action<FirebreathBallAnimation> Dead = delegate {};
	
	public override void Awake()
	{
		base.Awake();
		// Zero scale keeps the ball hidden until the first update sets its real scale.
		Transform.localScale = Vector3.zero;
	}

	private Material material;
    private Color color;
	
	void Start()
	{
		material = GetComponentInChildren<Renderer>().material;
		color = this.material.color;
		Transform.localPosition = new Vector3(StartX, 0, 0);
	}
	
	protected override void PausableUpdate()
	{
		Transform.localPosition += Vector3.right * Speed * Time.deltaTime;
		float norm = Mathf.InverseLerp(StartX, EndX, Transform.localPosition.x);
		Transform.localScale = new Vector3(1, Mathf.Lerp(StartScale, EndScale, norm), 1);
		
		// norm is the 0–1 progress from StartX to EndX. Example: FadeInPosition 0.2 and norm 0.1
		// give alpha 0.5. FadeOutPosition 0.8 and norm 0.9 also give 0.5.
		if(norm < FadeInPosition)
		{
			color.a = Mathf.Lerp(0.0f, 1.0f, norm / FadeInPosition);
		}
		else if(norm > FadeOutPosition)
		{
			color.a = Mathf.Lerp(1.0f, 0.0f, (norm - FadeOutPosition) / (1.0f - FadeOutPosition));
		}
		else
		{
			color.a = 1.0f;
		}
		
		material.color = color;
		
		if(Transform.localPosition.x > EndX)
		{	
			PoolService.Destroy(GameObject);
		}
	}
	
	private void OnDestroy()
	{
		// Dead is raised on destroy, so the owner drops the ball however it was destroyed. The
		// instanced material is released here too.
		Dead(this);
		PoolService.Destroy(material);
	}
}
