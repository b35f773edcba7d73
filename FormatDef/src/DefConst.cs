/*
 * Byte constants shared across the editor for tree node kinds, a pre-save check code and OMR group
 * usage codes; the classes hold only constants.
 */
namespace FormatDef
{
    //树节点类型
    public class NODE_STYLE
    {
        public const byte STYLE_BLOCK = 1;   //面节点
        public const byte STYLE_KM = 2;      //张节点
    }

    //区域节点类型
    public class DefNodeData
    {
        public const byte NODE_OMR = 3;
        public const byte NODE_OMRLEAF = 4;
    }

    //保存前检查
    public class DefCheck
    {
        public const byte CHECK_OUT = 1;
    }

    //OMR用途
    public class DefOmrType
    {
        public const byte TYPE_NOEXAM = 1;          //缺考
        public const byte TYPE_CHEAT = 2;           //违纪
        public const byte TYPE_SND = 3;             //关键字
        public const byte TYPE_OBJ = 4;             //客观题
        public const byte TYPE_SEATNO = 5;          //座号
        public const byte TYPE_JUKU_SELQ = 6;       //选做题
        public const byte TYPE_TMKSDM = 7;          //科目
        public const byte TYPE_TMKSLX = 8;          //试卷类型
        /// <summary>
        /// OlrDef creates groups with this code, and OmrCreate reads score strings and full marks
        /// only for groups of this code.
        /// </summary>
        public const byte TYPE_SCORE_ZGTDMZK = 9;   //打分
        public const byte TYPE_CHECK = 11;          //检测点
        public const byte TYPE_SYN = 5;             //标记点形状
    }
}
