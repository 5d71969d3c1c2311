/// <summary>
/// Drives the fill amount of a UISprite or UITexture on this object, picked in Awake by sliderType,
/// toward a target value. Update does nothing until Init runs; Init sets current and target, stores
/// minDiff as the threshold and hides the component. SetTarget starts an animated slide only when
/// (target − cur) / threshold exceeds 1, e.g. cur 0.2, target 0.5, threshold 0.1 gives 3: it shows
/// the component, waits out the delay, then moves at a fixed speed over totalTime minus the delay
/// and snaps to target when that time ends. Smaller changes retarget a running slide or else set
/// the fill at once.
/// </summary>
internal class CP_SliderCtrl : UnityEngine.MonoBehaviour {
    public enum SLIDER_TYPE {
        Sprite,
        Texture
    }

    public SLIDER_TYPE sliderType;

    private UIBasicSprite comp;

    public float init = 1f;
    public float target = 1f;
    private float cur = 1f;

    private bool  is_init = false;
    private float delay = 0f;
    private float slideLeftTime = 0f;
    private float speed = 0f;
    private float threshold = -0.1f;

    private void Awake()
    {
        if (this.sliderType == SLIDER_TYPE.Sprite)
            this.comp = this.gameObject.GetComponent<UISprite>() as UIBasicSprite;
        else if (this.sliderType == SLIDER_TYPE.Texture)
            this.comp = this.gameObject.GetComponent<UITexture>() as UIBasicSprite;
    }

    private void Update()
    {
        if (this.comp == null || !this.is_init || !this.comp.enabled)
            return;

        if (this.delay > 0f) {
            this.delay -= UnityEngine.Time.deltaTime;
            if (this.delay < 0f)
                this.delay = 0f;
            return;
        }

        if (cur != target) {
            if (slideLeftTime > 0f) {
                this.slideLeftTime -= UnityEngine.Time.deltaTime;
                this.cur = this.comp.fillAmount + this.speed * UnityEngine.Time.deltaTime;
                this.comp.fillAmount = this.cur;
            } else {
                this.cur = this.target;
                this.comp.fillAmount = this.target;
            }
        }
    }

    public void Init(float initPercent, float minDiff)
    {
        this.cur = initPercent;
        this.target = initPercent;
        this.delay = 0;
        this.slideLeftTime = 0;
        this.threshold = minDiff;
        this.comp.fillAmount = initPercent;
        this.is_init = true;
        this.comp.enabled = false;
    }

    public void SetTarget(float targetPrecent, float totalTime, float delayTime)
    {
        if ((targetPrecent - this.cur) / this.threshold > 1f) {
            this.target = targetPrecent;
            if (this.delay <= 0f)
                this.delay = delayTime;
            this.slideLeftTime = totalTime - this.delay;
            this.speed = (this.target - this.cur) / this.slideLeftTime;
            this.comp.enabled = true;
        } else {
            if (this.delay > 0 || this.slideLeftTime > 0) {
                this.target = targetPrecent;
                this.speed = (this.target - this.cur) / this.slideLeftTime;
            } else {
                this.cur = targetPrecent;
                this.target = targetPrecent;
                this.comp.fillAmount = targetPrecent;
            }
        }
    }
}
