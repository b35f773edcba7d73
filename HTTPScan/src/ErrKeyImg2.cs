/*
 * Decides whether a manually typed examinee number is accepted during image import. A number whose
 * roster record has a KSH is accepted together with its name. An unknown number brings up a
 * Yes/No/Cancel prompt: Yes queues the examinee for insertion, No forces the number through, and
 * Cancel rejects it.
 */
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace HTTPScan
{
    //导入图像时人工输入考生号，考生库中没有时可新增考生或强制提交
    public partial class ErrKeyImg2 : ErrKeyImg
    {
        public string kc = "";

        public ErrKeyImg2(string bmh, string imgurl) : base(bmh, imgurl)
        {
        }

        protected override bool confirmkey(string sksh)
        {
            // A null result from findks rejects the key outright, while a result without KSH means
            // the number is not in the roster.
            JObject val = findks(sksh);
            if (val == null) return false;
            if (val["KSH"] != null)
            {
                xm = val["XM"].ToString();
                return true;
            }
            DialogResult dr = MessageBox.Show(this, string.Format("考生号{0}不在考生库中。\r\n是：新增该考生  否：强制以此考号提交", sksh), "提示", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (dr == DialogResult.Yes)
            {
                string sksh2 = sksh.Replace("\\", "\\\\").Replace("'", "''");
                // The insert is only appended to getpara.pstrSqls and is not sent here. KSID and
                // KSH both take the typed number, XM stays empty, and SMZT starts at '0'.
                getpara.pstrSqls.Add(string.Format("insert {0}.t_{1}_{2}_kmcjb (KSID,KSH,XM,ZZDM,KC,SMZT) values ('{3}','{3}','','{4}','{5}','0')", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, sksh2, getpara.scuruserzzdm.Replace("'", "''"), kc.Replace("'", "''")));
                return true;
            }
            if (dr == DialogResult.No)
            {
                xm = "强制以此考号提交";
                return true;
            }
            return false;
        }
    }
}
