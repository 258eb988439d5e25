namespace Mammonth.Common
{
    /// <summary>
    /// One item of the system menu tool bar.
    /// </summary>
    public class MenuSetInfo
    {
        public string id { get; set; }
        public string icon { get; set; }
        public string name { get; set; }
        public string target { get; set; }
        public bool enable { get; set; }
    }
}
