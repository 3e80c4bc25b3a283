/*
 * Renders one reward cell in the motorbike winning-streak row and plays its unlock sequence.
 * SetData sizes the frame and reward panel to the number of props. It also picks one of two sprite
 * sets by comparing level with maxLevel and fills the reward icons from the last child backwards.
 * PlayAnimation then ticks Animation every 0.1 seconds, switching sprites, triggering the luntai
 * Animator and punching the icons before cancelling itself. FadeInOrOut and AlphaChage tween the
 * alpha of the guang image.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class WinningStreakMotorbikeCell : MonoBehaviour {

    public Text level;
    public Image kuang;
    public Image luntai;
    public Image light;
    public Image guang;
    public Sprite[] lightImg;
    public Sprite[] luntaiImg;
    public Sprite[] kuangImg;
    public GameObject rewardPanel;

    [HideInInspector]
    private int index;
    /// <summary>
    /// Tick counter for Animation. It is only ever incremented, so a cell plays its sequence once.
    /// </summary>
    private int num;
    /// <summary>
    /// Child count of rewardPanel, cached by SetData and reused by Animation.
    /// </summary>
    private int count;
    private float speed = 0.5f;
    private float[] aniTime = new float[3]{0.3f,0.3f,1.6f};
    public void SetData(WinningStreakCellData data){
        Vector2 kuangSize =  rewardPanel.GetComponent<RectTransform>().sizeDelta;
        // Each prop missing below four removes a quarter of the reward panel's height. With 2
        // props and a panel 200 high, height is 100, and both the frame and the panel shrink by
        // 100.
        float height = (4 - data.prop.Count) *  (kuangSize.y / 4);
        index = data.index;
        if (index == 0) {
            light.gameObject.SetActive (false);
        }
        // Below the cap, the cell gets sprite set 0 and loses its luntai Animator. At or above the
        // cap, it is dimmed with set 1 and a hidden glow, which is the state Animation later
        // restores.
        if (data.level < data.maxLevel){
            Destroy(luntai.GetComponent<Animator>() as Animator);
            kuang.sprite = kuangImg[0];
            light.sprite = lightImg[0];
            luntai.sprite = luntaiImg[0];
        }else{
            Color color = level.GetComponent<Text>().color;
            color.a = 0.4f;
            level.GetComponent<Text>().color = color;
            kuang.sprite = kuangImg[1];
            light.sprite = lightImg[1];
            luntai.sprite = luntaiImg[1];
            AlphaChage(0f);
        }
        Vector2 size =  kuang.GetComponent<RectTransform>().sizeDelta;
        kuang.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x,size.y - height);
        // Shows level plus one, so level 19 reads "20".
        level.text = (data.level + 1).ToString();
        rewardPanel.GetComponent<RectTransform>().sizeDelta  = new Vector2(kuangSize.x, kuangSize.y - height);
        count = rewardPanel.transform.childCount;
        // Props are assigned from the last child backwards: prop 0 goes to the last child, and
        // children beyond the prop count are hidden.
        for (int i = 0; i != count; i++) {
            Transform tf = rewardPanel.transform.GetChild (count - i -1);
            if (i < data.prop.Count) {
                if (data.level >= data.maxLevel){
                    Color c = tf.GetComponent <Image>().color;
                    c.a = 0.6f;
                    tf.GetComponent<Image>().color = c;
                }
                tf.GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId (data.prop[i].propId);
            } else {
                tf.gameObject.SetActive (false);
            }
        }
    }

    public void PlayAnimation(){
        // Repeats every 0.1 seconds starting now, and Animation cancels it on its seventh call.
        InvokeRepeating("Animation",0f,0.1f);
    }

    /// <summary>
    /// Calls with num 0 to 2 only count. At num 3 (about 0.3 seconds in) the cell lights and the
    /// luntai animation starts. At num 4 full alpha returns and each visible icon is punched with a
    /// 0.13-second stagger per position. At num 6, every Invoke on this component is cancelled.
    /// </summary>
    private void Animation(){
        if (num > 5) {
            CancelInvoke();
            return;
        }
        if (num == 3) {
            light.sprite = lightImg[0];
            // This needs luntai's Animator, which SetData keeps only when level is at or above
            // maxLevel.
            luntai.GetComponent<Animator>().SetBool("xiangziAni",true);
            StartCoroutine(WaitAnimation());
        } else if (num == 4) {
            Color color = level.GetComponent<Text>().color;
            color.a = 1f;
            level.GetComponent<Text>().color = color;
            kuang.sprite = kuangImg[0];
            for (int i = 0; i != count; i++) {
                Transform tr = rewardPanel.transform.GetChild (count - i -1);
                if (tr.gameObject.activeSelf) {
                    Color c = tr.GetComponent <Image>().color;
                    c.a = 1f;
                    tr.GetComponent<Image>().color = c;
                    iTween.PunchScale(tr.gameObject,iTween.Hash("amount", new Vector3(1.6f,1.6f,1.6f),"time", 1f, "delay", 0.13f * i));
                }
            }
        }
        num++;

    }

    public void FadeInOrOut(float from,float to,string easeType,float changeTime,float delay = 0f){
        // iTween calls AlphaChage on this GameObject each update with the value moving between
        // from and to.
        iTween.ValueTo(guang.gameObject, iTween.Hash("from", from, "to", to, "onupdatetarget", this.gameObject, "onupdate", "AlphaChage", "time", changeTime, "delay", delay, "oncomplete", string.Empty));
    }

    private void AlphaChage(float t) {
        Color color = guang.transform.GetComponent<Image>().color;
        guang.transform.GetComponent<Image>().color = new Color(color.r,color.g,color.b,t);
    }

    /// <summary>
    /// Polls once per frame by waiting a frame and starting a fresh copy of itself. It stops when
    /// the xiangzi state has run past one full cycle (normalizedTime above 1), then clears the
    /// xiangziAni flag.
    /// </summary>
    IEnumerator WaitAnimation(){
        yield return null;
        Animator ani = luntai.GetComponent<Animator>();
        AnimatorStateInfo state = ani.GetCurrentAnimatorStateInfo (0);
        if (state.IsName("xiangzi") && state.normalizedTime > 1) {
            ani.SetBool ("xiangziAni", false);
        }else{
            StartCoroutine(WaitAnimation());

        }
    }
}
