using LitJson;

namespace DG
{
    /// <summary>
    /// Version of one bundle. url is where a newer build is downloaded from; empty for the copy
    /// shipped in the package. JSON form: {"bundle":"datas","version":1,"url":""}.
    /// </summary>
    public struct ABVer
    {
        public string bundle;
        public uint version;
        public string url;

        public ABVer(string bundle)
        {
            this.bundle = bundle;
            this.version = 0;
            this.url = string.Empty;
        }

        public void SetData(string bundle, uint version, string url)
        {
            this.bundle = bundle;
            this.version = version;
            this.url = url;
        }

        public void SetJson(JsonData data)
        {
            bundle = JsonHelper.GetString(data, "bundle", null);
            version = (uint)JsonHelper.GetDouble(data, "version");
            url = JsonHelper.GetString(data, "url", string.Empty);
        }

        public JsonData toJson()
        {
            JsonData data = new JsonData();
            data["bundle"] = bundle;
            data["version"] = (long)version;
            data["url"] = url;
            return data;
        }
    }
}
