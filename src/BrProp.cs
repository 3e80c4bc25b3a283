/*
 * A prop id paired with a count, set directly or read from a JSON object's "id" and "num" keys.
 */
using LitJson;

public struct BrProp {
  public BrPropId propId;
  public int propNum;

  public BrProp (BrPropId id, int num) {
    propId = id;
    propNum = num;
  }

  public void SetJsonData (JsonData data) {
    propId = (BrPropId) JsonHelper.GetInt (data, "id", 0);
    propNum = JsonHelper.GetInt (data, "num", 0);
  }
}
