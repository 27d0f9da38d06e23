/*
 * Counts an IntLabel from its current value toward a target over several frames, at countSpeed per
 * second or faster, so a change finishes within about MaxDuration. While the value moves, the
 * label and icon are scaled by a random factor each frame, and they return to scale 1 at the
 * target. With fade enabled, a finished count hides the counter once a deadline has passed; each
 * new target pushes that deadline back.
 */
using JetBrains.Annotations;
using TrollsModel;
using UnityEngine;
using Math = System.Math;
using Random = UnityEngine.Random;

public class LabelCounter : BehaviourExt {

    private const float FadeTime = 0.2f;

	[SerializeField]
	private GameObject scaleObj;
	[SerializeField]
	private GameObject scaleIcon;

    [SerializeField]
    private IntLabel label;

    [SerializeField]
    private bool isFadeInOut;
    
    [SerializeField]
    private float countSpeed = 100;

	[SerializeField]
	private GameObject[] fadeObjects;

    /// <summary>
    /// Implements the "shake" effect. Only has effect when this counter is moving
    /// </summary>
    public float ScalePercent = .5f;
    public bool Count = true;
    public float MaxDuration = 1;

    private float targetValue;
    private bool isShowing = true;
    private float fadeOutTime = -1;
    private float minSpeed;
    private bool startedCounting;

	/// <summary>
	/// Jump starts true, so the first target that is set is jumped to straight away instead of
	/// being counted up from 0.
	/// </summary>
	public LabelCounter() { Jump = true; }

    public float CountSpeed {
        get { return countSpeed; }
        set { countSpeed = value; }
    }

    private bool Done {
        get { return Math.Abs( CurrentValue - targetValue ) < Mathf.Epsilon; }
    }

    /// <summary>
    /// If set before Update is called then the counter will jump directly to the target value. It is reset to false afterwards
    /// </summary>
    public bool Jump { private get; set; }

    public float CurrentValue { get; set; }

    public int TargetValue {
        get { return Mathf.FloorToInt( targetValue ); }
        set {
            if ( Math.Abs( value - targetValue ) < Mathf.Epsilon ) {
                return;
            }
            targetValue = value;
            // Speed needed to cover the gap in MaxDuration: going from 0 to 500 with MaxDuration 1
            // gives 500 per second, beating a countSpeed of 100, while 0 to 50 gives 50, so
            // countSpeed wins and the count takes 0.5 s.
            minSpeed = Mathf.Abs( targetValue - CurrentValue ) / MaxDuration;
            startedCounting = true;
            if ( isFadeInOut ) {
                IncreaseFadeOutTime();
            }
        }
    }

    public bool IsAtTargetValue {
        get { return Math.Abs( targetValue - CurrentValue ) < Mathf.Epsilon; }
    }

    [UsedImplicitly]
    public override void Awake() {
        base.Awake();
        SetValue( 0 );
        if ( isFadeInOut ) {
            Hide();
        } else {
            Show();
        }
    }

    private void IncreaseFadeOutTime() {
        // The fade deadline lies 2.2 seconds ahead and is only ever moved later, never earlier.
        float maxTime = Time.time + FadeTime + 2;
        if ( maxTime > fadeOutTime ) {
            fadeOutTime = maxTime;
        }
    }

    public void Show() {
        if ( isShowing ) {
            return;
        }
        isShowing = true;

        if ( isFadeInOut ) {
            IncreaseFadeOutTime();
        }
    }

    private void Hide() {
        if ( !isShowing ) {
            return;
        }
        isShowing = false;
    }

    public void JumpToValue( int value ) {
        TargetValue = value;
        Jump = true;
    }

    [UsedImplicitly]
    public void Update() {
        float oldCurrentValue = CurrentValue;
        // Jump is cleared only when it actually moves the value, so a Jump set while already at
        // the target waits for the next change; when Count is false the value always snaps.
        if ( ( ( Math.Abs( CurrentValue - targetValue ) > Mathf.Epsilon ) && Jump ) || !Count ) {
            CurrentValue = targetValue;
            Jump = false;
        } else {
            // Mathf.Min and Mathf.Max clamp the step so the value lands exactly on the target
            // instead of overshooting it.
            float step = Time.deltaTime * Mathf.Max( countSpeed, minSpeed );
            if ( CurrentValue < targetValue ) {
                CurrentValue = Mathf.Min( CurrentValue + step, targetValue );
            } else if ( targetValue < CurrentValue ) {
                CurrentValue = Mathf.Max( CurrentValue - step, targetValue );
            }
        }

        int currentValueInt = Mathf.FloorToInt( CurrentValue );
        float originalScale = 1f;
        if ( Mathf.Abs( CurrentValue - oldCurrentValue ) > Mathf.Epsilon ) {
            SetValue( currentValueInt );
            // One random draw per frame is shared by both objects; with a ScalePercent of 0.5 the
            // scale ranges from 1 to 1.5 on both axes.
            float random = Random.value;
			if ( scaleObj != null ) {
				scaleObj.transform.localScale = new Vector3( originalScale + random * ScalePercent, originalScale + random * ScalePercent, 1 );
			}
			if ( scaleIcon != null && scaleIcon.activeInHierarchy ) {
				scaleIcon.transform.localScale = new Vector3( originalScale + random * ScalePercent, originalScale + random * ScalePercent, 1 );
			}
        }

        if ( Mathf.Abs( CurrentValue - targetValue ) < Mathf.Epsilon ) {
			if ( scaleObj != null ) {
				scaleObj.transform.localScale = Vector3.one * originalScale;
			}
			if ( scaleIcon != null && scaleIcon.activeInHierarchy ) {
				scaleIcon.transform.localScale = Vector3.one * originalScale;
			}
        }

        if ( Done ) {
            // startedCounting makes this hide once per count rather than on every idle frame.
            if ( startedCounting && isFadeInOut && Time.time > fadeOutTime ) {
                startedCounting = false;
                Hide();
            }
        }
    }

    private void SetValue( int currentValueInt ) {
        if ( label == null ) {
            Log.ErrorNullRef( "GUI", "label", this );
            return;
        }
        label.Value = currentValueInt;
		label.UpdateLayout();
    }

	public bool IsActive {
		// Reports this object's own active flag, which SetActive does not change; SetActive
		// toggles only the fadeObjects.
		get { return gameObject.activeSelf; }
	}

	public void SetActive( bool isActive ) {
		for ( int i = 0; i < fadeObjects.Length; ++i ) {
			fadeObjects[i].SetActive( isActive );
		}
	}
}
