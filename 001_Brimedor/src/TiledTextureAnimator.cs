/*
 * Plays a flipbook from a TileX by TileY texture sheet by moving the material's texture offset
 * each frame in a pausable coroutine. It supports looping, ping-pong and one-shot playback. It can
 * show and hide the renderer and destroy the root object when a one-shot ends. Play starts the
 * coroutine only when not already playing, and Stop clears the flag so the loop exits and resets
 * the offset.
 */
using System.Collections;
using UnityEngine;

public class TiledTextureAnimator : PausableCoroutineBehaviour
{
	public float FrameRate = 10f;

	public int TileX;

	public int TileY;

	public int FrameCount;

	public bool Loop = true;

	public bool PingPong;

	public bool PlayOnAwake = true;

	public bool HideOnStop;

	public bool ManageRenderer = true;

	public bool PlayOnEnable;

	public bool AutoDestroy;

	private bool playing;

	[SerializeField]
	private Renderer _renderer;

	private Material _material;

	private void OnEnable()
	{
		if (PlayOnEnable)
		{
			Play();
		}
	}

	private void Start()
	{
		Init();
		if (ManageRenderer && !PlayOnEnable)
		{
			_renderer.enabled = !HideOnStop;
		}
		if (PlayOnAwake)
		{
			Play();
		}
	}

	private void Init()
	{
		if (_renderer == null)
		{
			_renderer = base.GetComponent<Renderer>();
		}
		if (_material == null)
		{
			// Renderer.material gives this renderer its own material instance, which OnDestroy
			// passes to the pool service.
			_material = _renderer.material;
		}
	}

	private void OnDestroy()
	{
		PoolService.Destroy(_material);
	}

	public void Play()
	{
		if (!playing)
		{
			StartPausableCoroutine(Animate());
		}
	}

	public void Stop()
	{
		playing = false;
	}

	private IEnumerator Animate()
	{
		Init();
		playing = true;
		if (ManageRenderer)
		{
			_renderer.enabled = true;
		}
		float time = 0f;
		float sign = 1f;
		while (playing)
		{
			// Ping-pong turns back at the end and restarts backward from frame FrameCount-1.
			if (PingPong && time >= (float)FrameCount / FrameRate)
			{
				time = (float)(FrameCount - 1) / FrameRate;
				sign = -1f;
			}
			// Looping ping-pong bounces forward again from frame 1. Without Loop, the negative
			// time ends play below.
			if (PingPong && Loop && time <= 0f)
			{
				time = 1f / FrameRate;
				sign = 1f;
			}
			int frame = (int)(time * FrameRate);
			if (!Loop && (frame >= FrameCount || frame < 0))
			{
				break;
			}
			frame %= FrameCount;
			Vector2 size = new Vector2(1f / (float)TileX, 1f / (float)TileY);
			int column = frame % TileX;
			// Frames run left to right from the top row, since offsets count rows from the bottom.
			// With 4x4 tiles, frame 5 is column 1 and row 2, giving offset (0.25, 0.5).
			int row = TileY - 1 - frame / TileX;
			_material.mainTextureOffset = new Vector2((float)column * size.x, (float)row * size.y);
			time += sign * Time.deltaTime;
			yield return null;
		}
		playing = false;
		if (ManageRenderer)
		{
			_renderer.enabled = !HideOnStop;
		}
		_material.mainTextureOffset = Vector2.zero;
		if (AutoDestroy)
		{
			PoolService.Destroy(base.Transform.root.gameObject);
		}
	}
}
