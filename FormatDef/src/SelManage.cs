/*
 * Plain record; ReviseTxt finds entries by SelBlockId and rewrites SelText.
 */
namespace FormatDef
{
    //选做题/主观题输出区域选择项
    public class SelManage
    {
        public ushort SelBlockId;
        public string SelText;
        public byte score;
        public byte kzqy;
        public ushort kzqyId;
    }
}
