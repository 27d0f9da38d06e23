/*
 * Fits the orthographic background camera so the level field plus GUI padding, given in canvas
 * reference units, fills the screen. It first scales by height and falls back to scaling by width
 * when the field would not fit across. The shared world size and padding fields carry that result
 * into the camera placement. The layout is recomputed whenever ScreenSize reports a change, and
 * the mouse is mapped to world and grid positions through Camera.main.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using TrollsModel;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 618 // Type or member is obsolete

[ExecuteInEditMode]
public class Layout : Singleton<Layout> {

    public delegate void EventHandler();

    [SerializeField]
	private Vector2 offset;

	[SerializeField]
    private SceneRoot sceneRoot;

	[SerializeField]
    private Camera backgroundCamera;
    
	[SerializeField]
    private Transform background;
    
	[SerializeField]
    private SpriteRenderer sprite;
    
	[SerializeField]
    private CanvasScaler canvasScaler;
    
	[SerializeField]
    private bool debugDirty;

    [SerializeField]
    private Vector2 debugSize = new Vector2( 9, 5 );
    
	[SerializeField]
    private float guiPaddingLeft;
    
	[SerializeField]
    private float guiPaddingRight;
    
	[SerializeField]
    private float guiPaddingTop;
    
	[SerializeField]
    private float guiPaddingBottom;

    private float worldWidth;
    private float worldHeight;
    private float worldBottomPadding;
    private float worldRightPadding;

	public Vector3 CameraOrigin { get; private set; }

	private void OnSizeChanged( Vector2 size ) {
		UpdateLayout();
	}

    [UsedImplicitly]
    public IEnumerator Start() {
        // ScreenSize may not exist yet, so the coroutine polls each frame before subscribing.
        while ( !ScreenSize.HasInstance() ) {
            yield return null;
        }

        ScreenSize.Instance.SizeChanged += OnSizeChanged;
    }

	public void UpdateBackground() {
		sprite.sprite = Levels.LoadBackground( PausableSingleton<Stage>.Instance.GeneratedLevel, "Level" );
		this.UpdateLayout();
	}

	public void DestroyBackground() {
		Sprite backgroundSprite = sprite.sprite;
		sprite.sprite = null;
		// The renderer's reference is cleared first so it no longer points at the unloaded asset.
		Resources.UnloadAsset( backgroundSprite );
	}

	private void UpdateLayout() {
		UpdateGridLayout();
	}

    private bool HeightAligned(Vector2 fieldSize) {
        Vector2 referenceResolution = canvasScaler.referenceResolution;
        float aspectRatio = (float) Screen.width/Screen.height;
        float worldCanvasHeight = referenceResolution.y - ( guiPaddingTop + guiPaddingBottom );
        // Canvas units per world unit. For example, a 1080 reference height with 100 top and 80
        // bottom padding over a 5-high field gives 180, so worldHeight is 6. At 16:9, worldWidth
        // is then about 10.67, enough for a 9-wide field plus 180 right padding, which is 1 world
        // unit.
        float heightToWorld = worldCanvasHeight / fieldSize.y;
        float guiTop = guiPaddingTop / heightToWorld;
        worldBottomPadding = guiPaddingBottom / heightToWorld;
        worldHeight = guiTop + worldBottomPadding + fieldSize.y;
        worldRightPadding = guiPaddingRight / heightToWorld;
        float guiLeft = guiPaddingLeft / heightToWorld;
        float requiredWorldWidth = guiLeft + worldRightPadding + fieldSize.x;
        worldWidth = worldHeight * aspectRatio;
        // Writes all four world fields even when it returns false; WidthAligned then overwrites
        // each of them.
        return requiredWorldWidth <= worldWidth;
    }

    private void WidthAligned(Vector2 fieldSize) {
	    Vector2 referenceResolution = canvasScaler.referenceResolution;
		float aspectRatio = (float) Screen.width/Screen.height;
		float worldCanvasWidth = referenceResolution.y * aspectRatio - ( guiPaddingLeft + guiPaddingRight );
        float widthToWorld = worldCanvasWidth / fieldSize.x;
        float guiLeft = guiPaddingLeft / widthToWorld;
        worldRightPadding = guiPaddingRight / widthToWorld;
        worldWidth = guiLeft + worldRightPadding + fieldSize.x;
        worldBottomPadding = guiPaddingBottom / widthToWorld;
        worldHeight = worldWidth / aspectRatio;
    }

    private void UpdateGridLayout() {
        if ( !backgroundCamera ) return;

        Vector2 fieldSize = FieldSize;

        if (!HeightAligned(fieldSize)) {
            WidthAligned(fieldSize);
        }

        backgroundCamera.orthographicSize = 0.5f*worldHeight;
        Vector3 cameraPosition = backgroundCamera.transform.position;
        // Places the view's right edge worldRightPadding beyond the field's right edge at
        // fieldSize.x + offset.x, and the view's bottom edge worldBottomPadding below offset.y.
        cameraPosition.x = fieldSize.x - worldWidth*0.5f + worldRightPadding + offset.x;
        cameraPosition.y = worldHeight*0.5f - worldBottomPadding + offset.y;
        cameraPosition.z = -1000f;
        backgroundCamera.transform.position = cameraPosition;


	    CameraOrigin = cameraPosition;

        background.localScale = Vector3.one;
        background.position = offset;
    }

    public bool ContainsMouse() {
        Vector2 mouseGridPos = MouseToGrid();
        return PausableSingleton<Stage>.Instance.TotalField.Contains(mouseGridPos);
    }

    public Vector2 FieldSize {
        get {
            if ( PausableSingleton<Stage>.HasInstance() && PausableSingleton<Stage>.Instance.GeneratedLevel != null ) {
                return PausableSingleton<Stage>.Instance.TotalSize;
            }

            // With no generated level, the field is empty at runtime and uses debugSize outside
            // play mode.
            return Application.isPlaying ? Vector2.zero : debugSize;
        }
    }

    public Vector2 MouseToGrid() {
        return MouseToWorld().ToGrid();
    }

    public Vector2 MouseToWorld() {
        return Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }
}
#pragma warning restore 618
