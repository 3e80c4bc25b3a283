/*
 * Shows a crown tip popup that closes on its own. Start adds a ScaleTo to the background and
 * starts a timer; Update closes the popup after 2 seconds. closeAnim plays the fade-out and the
 * end scale, whose finish callback runs closeCall and destroys the object. A first touch stops the
 * entry scale and snaps it to full size without resetting the timer, and a second touch closes at
 * once.
 */
using UnityEngine;

public class GetCrownTipPanel : SaDialog {

    public Callback closeCall ;
    public GameObject bgObj ;
    private float timer = 0 ;
    private bool timeStart = false ;
    private bool bHaveTouched = false ;
    private bool bStoped = false ;
    private bool bExit = false ;
    public GameObject CrownFlyPrefabs ;
    public GameObject flyCrownObj ;
    enum State
    {
        Noraml = 0 ,
        FlyCrow = 1,
        ClosIng = 2,
    }
    private State gameState = State.Noraml ;
    // Use this for initialization
    protected override void Start () {
        base.Start();

        // Timing already starts here; the entry-finished callback only sets the same flag again.
        timeStart = true;
        bgObj.AddComponent<ScaleTo>() ;
        ScaleTo sc = bgObj.GetComponent<ScaleTo>() ;
        sc.enterFinishCall = new AnimationFinish(initStartStatus);

	}

    private void initStartStatus(){
        timeStart = true ;
    }

    protected  override void OnEnable()
    {
        base.OnEnable();
    }
    // Update is called once per frame
    void Update () {
        if (timeStart &&!bExit)
        {
            timer += Time.deltaTime ;
            // After two seconds of accumulated frame time (about 120 frames at 60 fps) the close
            // runs once, because timeStart is cleared.
            if(timer >= 2.0f)
            {
                timeStart = false ;
                timer = 0.0f ;
                closeAnim() ;
            }
        }
	}

    void closePanel()
    {
        if (null != closeCall) {
            closeCall();
        }
        Destroy(this.gameObject) ;
    }

    public void onTouchScreen()
    {
        if (bHaveTouched) {
            // bExit stops Update from triggering closeAnim again; the ClosIng state check in
            // closeAnim also blocks a second run.
            bExit = true;
            closeAnim();
            return;
        }
        else
            bHaveTouched = true;

        bStoped = true;
        // The scale is reset only in the normal state, so a touch during closing doesn't undo the
        // end animation.
        if (gameState == State.Noraml) {
            ScaleTo sc = bgObj.GetComponent<ScaleTo>();
            sc.stopAnimation();
            bgObj.transform.localScale = new Vector3(1, 1, 1);
            timeStart = true;
        }
    }

    public void closeAnim()
    {
        // Guarding on ClosIng keeps repeated calls from replaying the fade and replacing the
        // finish callback.
        if (gameState != State.ClosIng) {
            Animator ator = this.gameObject.GetComponent<Animator>();
            ator.Play("FadeOut");
            gameState = State.ClosIng;

            ScaleTo sc = bgObj.GetComponent<ScaleTo>();
            sc.playEndscaleAnimation(0);
            sc.finishCall = new AnimationFinish(closePanel);
        }
    }


    private void startFlyCrown(){
        // Spawns a crown that flies from flyCrownObj to the game's crown object on the scaled
        // canvas, at most once while in the FlyCrow state.
        if (gameState != State.FlyCrow) {
            gameState = State.FlyCrow;
            GameObject flyCrows = GameObject.Instantiate(CrownFlyPrefabs);
            flyCrows.transform.SetParent(CRScaleCanvas.Canvas, false);

            Vector3 startPos = flyCrownObj.transform.position;
            flyCrows.transform.position = startPos;

            Vector3 endPos = BridgeMgr.Instance.GameBridgeImp.GetCrownGO().transform.position;

            CrowFlyToGame cr = flyCrows.transform.GetComponent<CrowFlyToGame>();
            cr.CrownFlyAni(startPos, endPos);

            cr.flyEndCall = this.flyEnd;
        }
    }


    private void flyEnd()
    {
    }

}
