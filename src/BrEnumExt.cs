/// <summary>
/// Treats exactly two play models, TimeScore and DropCollect, as the classic modes; every other
/// model returns false.
/// </summary>
public static class BrEnumExt {

  public static bool IsClassicModel (this BrPlayModel model) {
    return model == BrPlayModel.TimeScore || BrPlayModel.DropCollect == model;
  }
}
