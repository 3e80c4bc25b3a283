/*
 * Drives an element's Animator and handles the animation events its clips raise. PlayAnimation
 * swaps in a controller loaded by path and shared through the game's animDict cache, then plays a
 * state right away. The event methods return the element to Idle, hand off to the game manager's
 * vanish step, or dispose of a vanished element. Disposal either returns it to a pool or destroys
 * it, depending on what kind of element it is.
 */
using UnityEngine;
using System;
using DG;

public class CRElementAniCtrl : MonoBehaviour
{
    [HideInInspector]
    public Animator animator;
    [HideInInspector]
    public GIElement element;

    void Awake()
    {
        animator = this.gameObject.GetComponent<Animator>();
        element = this.gameObject.GetComponent<GIElement>();
    }

    /// <summary>
    /// Returns false when there is no Animator or the controller cannot be loaded. Update(0)
    /// applies the new state's first frame in the same frame. Bombs are told whether the state is
    /// "Idle".
    /// </summary>
    public bool PlayAnimation(string animation, string path)
    {
        if (animator != null)
        {
            if (!animator.enabled) {
                animator.enabled = true;
            }
        }

        if ((bool)animator)
        {
            RuntimeAnimatorController rtAni = null;
            if(CRMgrGame.Instance.animDict.ContainsKey(path))
            {
                rtAni = CRMgrGame.Instance.animDict[path];
            }
            else
            {
                rtAni = DG.ABMgr.Load(path, typeof(RuntimeAnimatorController))as RuntimeAnimatorController;
                // A failed load is cached as null too. Later calls with that path return false
                // without trying to load again.
                CRMgrGame.Instance.animDict.Add(path, rtAni);
            }
            if (rtAni != null)
            {
                animator.runtimeAnimatorController = rtAni;
                animator.applyRootMotion = false;
                animator.Play(animation);
                animator.Update(0);
                CRGBombs go = this.gameObject.GetComponent<CRGBombs>();
                if (go != null)
                {
                    // The comparison is exact and case-sensitive: "idle" or "cIdle" count as not
                    // idle.
                    bool animFlag = animation == "Idle" ? true : false;
                    go.SetIdle(animFlag);
                }
                return true;
            }
        }
        return false;
    }

    public bool IsIdle()
    {
        // Checks only layer 0 for a state named "Idle".
        return (animator != null && animator.GetCurrentAnimatorStateInfo(0).IsName("Idle")) ? true : false;
    }

    public void EventElemenBreakTrans()
    {
        // The shared flag is cleared before vanishing starts, so only the first element raising
        // this event after the flag is set triggers BeginVanish.
        if(CRMgrGame.Instance.elemBreakTrans)
        {
            CRMgrGame.Instance.elemBreakTrans = false;
            CRMgrGame.Instance.BeginVanish();
        }
    }

    /// <summary>
    /// Pooled effect objects, those whose poolIndex is not -1, go back to slot 0 of candyEffectPool
    /// and skip the rest. Board pieces with a gElement are reset to Idle and then pooled or
    /// destroyed by kind. Anything else is destroyed, and meadows first trigger the dwarf check.
    /// </summary>
    public void EventAnimationVanishComplete()
    {
        if (element.poolIndex != -1) {
            CRMgrGame.Instance.candyEffectPool.PutObject(this.gameObject, 0);
            return;
        }
        if (element.gElement)
        {
            PlayAnimation("Idle", "animation/Idle");
            CRGBombs cgb = this.gameObject.GetComponent<CRGBombs>();
            if (cgb != null)
            {
                if(cgb.bombType == BombType.Rainbow)
                {
                    CRMgrGame.Instance.magicBreakTrans = false;
                }
                if(cgb.bombType != BombType.None)
                {

                    if (cgb.bombType == BombType.Plane)
                    {
                        // Planes go back to the pool with planeNum 1, so a reused plane bomb
                        // starts from that count.
                        cgb.planeNum = 1;
                    }
                    // The pool slot is the bomb type's integer value minus one.
                    CRMgrGame.Instance.bombPools.PutObject(this.gameObject, (int)cgb.bombType - 1);

                }else
                {
                    UnityEngine.Object.Destroy(this.gameObject);
                }
            }else if(element.IsCountBomb())
            {
                UnityEngine.Object.Destroy(this.gameObject);
            }
            else
            {
                // Ordinary candies go back through PutCandy instead of being destroyed.
                CRMgrGame.Instance.PutCandy(this.gameObject);
            }
        }
        else
        {
            CRGMeadow meadow = this.gameObject.GetComponent<CRGMeadow>();
            if (meadow != null)
            {
                GUtils.CheckDwarf();
            }
            UnityEngine.Object.Destroy(this.gameObject);
        }
    }

    public void EventAnimationCompleteElementDown()
    {
        EventAnimationComplete();
    }

    public void EventAnimationCompleteElementRemindBalk()
    {
        PlayAnimation("Idle", "animation/Idle");
    }

    public void EventAnimationCandyMove()
    {
        // A negative speed plays the current state backward from where it is.
        animator.speed = -1;
    }

    public void EventBombBreakTranks()
    {
        // Requires a CRGBombs on the same object; it raises the bomb's sorting order to 50.
        this.gameObject.GetComponent<CRGBombs>().SetSortingOrder(50);
    }

    public void EventChainComplete()
    {
        PlayAnimation("cIdle", "animation/ChainIdle");
    }

    public void EventLadyBirdWalkComplete()
    {
        PlayAnimation("Idle", "animation/Idle");
    }

    public void EventAnimationComplete()
    {
        PlayAnimation("Idle", "animation/Idle");
    } 
}
