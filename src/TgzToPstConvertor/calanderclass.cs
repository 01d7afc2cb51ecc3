using System;

namespace TgzToPstConvertor
{
    /// <summary>
    /// One appointment parsed from a Calendar .meta file.
    /// </summary>
    class calanderclass
    {
        public int SNo;
        public string subject;
        public string desc;
        public DateTime st;
        public DateTime et;
    }
}
