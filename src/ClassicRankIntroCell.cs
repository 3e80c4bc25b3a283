/*
 * Table cell class that adds no behaviour to UITableViewCell.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

using UnityEngine.UI;

public class ClassicRankIntroCell : UITableViewCell {
    public ClassicRankIntroCell () {
    }

    // Use this for initialization
    void Start () {

    }


}
