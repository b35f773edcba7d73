using System;

namespace FormatDef
{
    //答题卡信息(dtkxx)转格式文件
    public class DefDll
    {
        //由答题卡信息生成格式文件 outSubPath, <0 失败
        public static int readjson(string dtkxxJson, string dtkid, string outSubPath)
        {
            throw new NotImplementedException("DefDll.readjson");
        }

        public static int readdtkxx(string dtkxx)
        {
            throw new NotImplementedException("DefDll.readdtkxx");
        }
    }
}
