/*
 * Wraps Unity's Cursor API for a serialized texture and mode: ShowCursor applies the texture with
 * its hotspot at the top-left corner, HideCursor passes a null texture, and the lock methods
 * switch Cursor.lockState between Locked and None.
 */
using UnityEngine;

public class CursorService : Singleton<CursorService>
{
	[SerializeField] private uint cursorId;

	[SerializeField] private Texture2D texture;

	[SerializeField] private CursorMode mode;

	public Texture2D Texture
	{
		get { return texture; }
		set { texture = value; }
	}

	public CursorMode Mode
	{
		get { return mode; }
		set { mode = value; }
	}

	public bool IsLocked
	{
		get { return Cursor.lockState == CursorLockMode.Locked; }
	}

	public bool IsConfined
	{
		get { return Cursor.lockState == CursorLockMode.Confined; }
	}

	public void HideCursor()
	{
		Cursor.SetCursor(null, Vector2.zero, mode);
	}

	public void ShowCursor()
	{
		Cursor.SetCursor(Texture, Vector2.zero, mode);
	}

	public void LockCursor()
	{
		Cursor.lockState = CursorLockMode.Locked;
	}

	public void UnlockCursor()
	{
		Cursor.lockState = CursorLockMode.None;
	}
}
