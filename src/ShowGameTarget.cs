/*
 * Shows the current stage's goals before play. Start fills task slots with the level's goal
 * sprites and counts, hides the unused slots, shifts the layout when there are fewer goals, and
 * holds the dog Spine animation still for 0.15 s. When the dog animation fires its "dog_out"
 * event, the goal items pop in one after another with a short bounce. The panel fades out and
 * closes itself 2.3 s after the last item appears. A first touch skips the intro by freezing each
 * goal at its rest position, a second touch closes at once, and closePanel runs closeCall before
 * destroying the panel.
 */
using DG;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShowGameTarget : SaDialog
{
    public GameObject bgObj;

	public Callback closeCall;

    public SkeletonGraphic docAnim;

    public Text tipText;

    public GameObject TaskBack;

    public GameObject Task0SpOb;

    public GameObject Task1SpOb;

    public Text TaskNumTextSpOb;

    public Text Task2NumTextSpOb;

    /// <summary>
    /// Set by the first touch, so the next touch closes the panel.
    /// </summary>
    private bool bHaveTouched;

    /// <summary>
    /// Once true, no further goal item starts its pop-in bounce.
    /// </summary>
    private bool bStoped;

    private float timer;

    private int toolCount;

    /// <summary>
    /// Turns on the auto-close countdown in Update.
    /// </summary>
    private bool timeStart;

    /// <summary>
    /// Set when a second touch closes the panel, so Update does not start the close again.
    /// </summary>
    private bool bExit;

    private List<Sprite> taskSprite;

    private List<int> num;

    /// <summary>
    /// The rest position of each task slot, captured in Start after setTaskInfoVisble has shifted
    /// the slots, so onTouchScreen can snap bouncing items back.
    /// </summary>
    private Vector3[] targetPt = new Vector3[4];

    protected void Start()
    {
        base.Start();

        int level = UIUserDatasMgr.GetCurrentStageLevel();

        taskSprite = GetStageData.GetTaskPics( level, false );
        num = GetStageData.GetTaskNeedNums( level, false );
        // toolCount is the number of goals, and it bounds each later slot loop.
        toolCount = taskSprite.Count;

        setTaskInfoVisble();

        for (int i = 0; i < toolCount; i++)
        {
            targetPt[i] = TaskBack.transform.GetChild(i).transform.localPosition;
        }
        
        // A TimeScale of 0 freezes the dog on its first frame until the coroutine below releases
        // it.
        docAnim.AnimationState.TimeScale = 0f;
        // The dog_out event from this animation starts the goal pop-in.
        docAnim.AnimationState.Event += OnEvent;

        BgAnimation animation = bgObj.GetComponent("BgAnimation") as BgAnimation;
        animation.enterFinishCall = enterBgAnimationFinish;

        StartCoroutine(startDogAnimation());
    }

    IEnumerator startDogAnimation()
    {
        yield return new WaitForSeconds(0.15f);
        docAnim.AnimationState.TimeScale = 1.1f;
    }

    private void enterBgAnimationFinish()
    {

    }

    private void OnEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        string animName = e.Data.Name;
        if (("dog_out" == animName))
        {

            StartDiSplayFont();
        }
    }

    private void StartDiSplayFont()
    {
        StartCoroutine(startAnimationTaskSp());
    }

    private void setTaskInfoVisble()
	{
        for (var i = 0; i < TaskBack.transform.childCount; i++)
        {
            // Filled slots get the goal sprite at native size and the required count.
            if (i < taskSprite.Count)
            {
                var taskItemImage = TaskBack.transform.GetChild(i).Find("Fruit").Find( "Image" ).gameObject;
                taskItemImage.GetComponent<Image>().sprite = taskSprite[i];
				taskItemImage.GetComponent<Image>().SetNativeSize();
                TaskBack.transform.GetChild(i).Find("Fruit").Find("Text").GetComponent<Text>().text = num[i].ToString();
            }
            else
            {
                TaskBack.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

		// Layout offsets by goal count: with 3 goals TaskBack moves right by 67. With fewer than 3
		// the dog moves right by 67. With 2 goals TaskBack moves by 84 and slot 1 by 40. With 1
		// goal TaskBack moves by 134 and slot 0 by 50. With 4 goals the authored layout is kept.
		if ( 3 == taskSprite.Count )
		{
			Vector3 targetLocalPos = TaskBack.transform.localPosition;
			TaskBack.transform.localPosition = new Vector3( targetLocalPos.x+67, targetLocalPos.y, targetLocalPos.z );
		}

		if ( taskSprite.Count < 3 )
		{
			Vector3 targetLocalPos = docAnim.transform.localPosition;
			docAnim.transform.localPosition = new Vector3( targetLocalPos.x+67, targetLocalPos.y, targetLocalPos.z );
		}

		if (2 == taskSprite.Count)
		{
			Vector3 targetLocalPos = TaskBack.transform.localPosition;
			TaskBack.transform.localPosition = new Vector3( targetLocalPos.x+134-50, targetLocalPos.y, targetLocalPos.z );
			TaskBack.transform.GetChild(1).transform.localPosition = new Vector3(TaskBack.transform.GetChild(1).transform.localPosition.x+40, TaskBack.transform.GetChild(1).transform.localPosition.y, 0);
		}
		else if (1 == taskSprite.Count)
		{
			Vector3 targetLocalPos = TaskBack.transform.localPosition;
			TaskBack.transform.localPosition = new Vector3( targetLocalPos.x+134, targetLocalPos.y, targetLocalPos.z );
			TaskBack.transform.GetChild(0).transform.localPosition = new Vector3(TaskBack.transform.GetChild(0).transform.localPosition.x + 50, TaskBack.transform.GetChild(0).transform.localPosition.y, 0);
		}
    }
    
	IEnumerator startAnimationTaskSp()
    {
        // Items appear 0.3 s after dog_out and then 0.2 s apart, and each later item is skipped
        // once a touch has set bStoped.
        yield return new WaitForSeconds(0.3f);
        taskItemDipalyAnimation(TaskBack.transform.GetChild(0).gameObject);

        if (toolCount > 1 && !bStoped)
        {
            yield return new WaitForSeconds(0.2f);
            taskItemDipalyAnimation(TaskBack.transform.GetChild(1).gameObject);

            if (toolCount > 2 && !bStoped)
            {
                yield return new WaitForSeconds(0.2f);
                taskItemDipalyAnimation(TaskBack.transform.GetChild(2).gameObject);

                if (toolCount > 3 && !bStoped)
                {
                    yield return new WaitForSeconds(0.2f);
                    taskItemDipalyAnimation(TaskBack.transform.GetChild(3).gameObject);
                }
            }
        }

        // Set even when items were skipped, so the auto-close countdown starts whenever this
        // coroutine finishes.
        timeStart = true;
    }

    private void taskItemDipalyAnimation(GameObject obj)
    {
        if (!bStoped)
        {
            obj.transform.localScale = new Vector3(1, 1, 1);
            ItemMove(obj);
        }
    }

    private void ItemMove(GameObject gameObj)
    {
        // iTween calls ItemMoveReset by name on this object when the rise ends, so renaming that
        // method breaks the bounce. The item rises 0.2 local units and then falls back 0.2.
        iTween.MoveBy(gameObj, iTween.Hash("y", 0.2f, "islocal", true, "time", 0.2, "easeType", "linear", "loopType", "none", "oncompleteparams", gameObj, "oncomplete", "ItemMoveReset", "oncompletetarget", gameObject));
    }

    private void ItemMoveReset(GameObject gameObj)
    {
        iTween.MoveBy(gameObj, iTween.Hash("y", -0.2f, "islocal", true, "time", 0.2, "easeType", "linear", "loopType", "none"));
    }

    protected void OnEnable()
    {
        base.OnEnable();

    }

    private void Update()
    {
        if (timeStart && !bExit)
        {
            timer += Time.deltaTime;
            // Closes automatically 2.3 s after the countdown starts, and timeStart is cleared so
            // this fires only once.
            if (timer >= 2.3f)
            {
                timeStart = false;
                timer = 0;
                closeAnim();
            }
        }
    }

    public void closeAnim()
    {
        timer = 0;
        
        Animator animator = this.gameObject.GetComponent<Animator>();
        animator.Play("FadeOut");

        BgAnimation animation = bgObj.GetComponent("BgAnimation") as BgAnimation;
        // enterAnimationType is set to 4 before the exit animation plays, and closePanel runs when
        // the animation finishes.
        animation.enterAnimationType = 4;
        animation.finishCall = this.closePanel;
        animation.PalyEixtAnimation();
    }

    private void closePanel()
    {
		if ( null != closeCall ) closeCall();
        GameObject.Destroy(this.gameObject);
    }

    public void onTouchScreen()
    {
        if (bHaveTouched)
        {
            bExit = true;
            closeAnim();
        }
        else
        {
            bHaveTouched = true;
            bStoped = true;
            timeStart = true;
            // A TimeScale of 100 rushes the dog animation to its end. If that fires dog_out, the
            // pop-in coroutine still runs, but taskItemDipalyAnimation skips each item because
            // bStoped is already set.
            docAnim.AnimationState.TimeScale = 100f;
            tipText.gameObject.transform.localScale = new Vector3(1, 1, 1);
            // Stops any running bounce and puts each item back at its recorded rest position.
            for (int i = 0; i < toolCount; i++)
            {
                iTween.Stop(TaskBack.transform.GetChild(i).gameObject);
                TaskBack.transform.GetChild(i).transform.localScale = new Vector3(1, 1, 1);
                TaskBack.transform.GetChild(i).transform.localPosition = targetPt[i];
            }
        }
    }
}
