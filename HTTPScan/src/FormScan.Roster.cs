/*
 * Matches recognised examinee numbers on scanned sheets against a roster held in dataGridView2,
 * and runs the recognition worker. initkslb2 asks the server for the examinee's organisation, room
 * and subject, loads the roster for the configured scope, and marks entries already scanned. The
 * worker FunRegKsh drains the listindex queue of dataGridView1 row indexes, recognises each image
 * pair through LoadDll, and passes results to the recognition handlers. findkshinkslb and
 * findkshinkslb2 then fill each scanned row's name, school, room and status code sbbz. They also
 * flag repeated numbers and pages across dataGridView1 and mark claimed roster rows through sbbz2.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Sockets;
using HTTPScan;

namespace HTTPScan
{
    public partial class FormScan : Form
    {
        /// <summary>
        /// 初始化考生库
        /// </summary>
        /// <param name="sksh"></param>
        /// <param name="sbkm"></param>
        private void initkslb2(string sksh, string sbkm = "")
        {
            // A row the recognizer could not read carries this marker text in place of a number,
            // so no lookup is made and the roster is left as it was.
            if (sksh == "扫描图像无法识别")
            {
                return;
            }
            string sZzdm = "";
            string sKC = "";
            // scurkc is cleared up front and set again only when a room code is found under scope
            // modes 2 or 3.
            getpara.scurkc = "";
            if (sbkm == "")
            {
                sbkm = getpara.scurkmdm;
            }
            // The first query locates the examinee's organisation, room and subject in the
            // exam-wide ksxxb table, so the roster query below can be narrowed to that scope.
            smysql = string.Format("select ZZDM,KC,KMDM from {0}.t_{1}_ksxxb where ksh = '{2}'", getpara.strDatabase,
                        getpara.scurksdm, EscapeSqlValue(sksh));
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser,
                      getpara.stoken, smysql);
            // When bencryption is set, the SQL text is replaced by the output of getpara.DES and
            // encryption=1 is added to the body. The plain post string built just above is then
            // discarded.
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "YOUR_KEY");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser,
                            getpara.stoken, smysql);
            }
            bpostData = System.Text.Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = System.Text.Encoding.UTF8.GetString(bresponseData);

            jsonStr = srcString;
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            // If the lookup fails or finds nothing, sZzdm and sKC stay empty and sbkm keeps its
            // passed-in or current subject, so the scoped queries below filter on an empty
            // organisation. When several rows match, only the first is used.
            if (sres == "True" && resultarr.Count != 0)
            {
                JObject obj = (JObject)resultarr[0];
                sZzdm = obj["ZZDM"].ToString();
                sKC = obj["KC"].ToString();
                sbkm = obj["KMDM"].ToString();
            }
            // With ihdksk 0, only kmcjb rows already marked as scanned are read, and iinitksk
            // becomes 1. Otherwise ismkzfw picks the scope: 0 reads the subject's unscanned kmcjb
            // rows, 1 reads the examinee's organisation, and 2 or 3 read that organisation
            // narrowed to the room when a room code is known.
            if (getpara.ihdksk == 0)
            {
                iinitksk = 1;
                smysql = string.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where smzt <> '0' ", getpara.strDatabase,
                  getpara.scurksdm,sbkm);
            }
            else if (getpara.ismkzfw == 0)
            {
                smysql = string.Format("select KMDM,KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where smzt = '0' ", getpara.strDatabase,
                  getpara.scurksdm,sbkm);
            }
            else if (getpara.ismkzfw == 1)
            {
                smysql = string.Format("select KMDM,KSH,XM,ZZDM,KC,ZH,BJ from {0}.t_{1}_ksxxb where ZZDM ='{2}' ", getpara.strDatabase,
                  getpara.scurksdm, EscapeSqlValue(sZzdm));
                // scurzzdm records the organisation the roster was scoped to, even when it is
                // empty.
                getpara.scurzzdm = sZzdm;
            }
            else if (getpara.ismkzfw == 2)
            {
                getpara.scurzzdm = sZzdm;
                // Without a room code, the query falls back to the whole organisation.
                if (sKC == "")
                    smysql = string.Format("select KMDM, KSH,XM,ZZDM,KC,ZH,BJ from {0}.t_{1}_ksxxb where ZZDM ='{2}'  ", getpara.strDatabase,
                        getpara.scurksdm, EscapeSqlValue(sZzdm));
                else
                {
                    getpara.scurkc = sKC;
                    getpara.scurzzdm = sZzdm;
                    smysql = string.Format("select KMDM, KSH,XM,ZZDM,KC,ZH,BJ from {0}.t_{1}_ksxxb where ZZDM ='{2}' and kc = '{3}' ", getpara.strDatabase,
                        getpara.scurksdm, EscapeSqlValue(sZzdm), EscapeSqlValue(sKC));
                   }
            }
            else if (getpara.ismkzfw == 3)
            {
                getpara.scurzzdm = sZzdm;
                if (sKC == "")
                    smysql = string.Format("select KMDM, KSH,XM,ZZDM,KC,ZH,BJ from {0}.t_{1}_ksxxb where ZZDM ='{2}'  ", getpara.strDatabase,
                        getpara.scurksdm, EscapeSqlValue(sZzdm));
                else
                {
                    getpara.scurkc = sKC;
                    getpara.scurzzdm = sZzdm;
                    smysql = string.Format("select KMDM, KSH,XM,ZZDM,KC,ZH,BJ from {0}.t_{1}_ksxxb where ZZDM ='{2}' and kc = '{3}' ", getpara.strDatabase,
                        getpara.scurksdm, EscapeSqlValue(sZzdm), EscapeSqlValue(sKC));
                }
            }
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = string.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser,
                      getpara.stoken, smysql);
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "YOUR_KEY");
                spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser,
                            getpara.stoken, smysql);
            }
            bpostData = System.Text.Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = System.Text.Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            // A failed roster query resets iinitksk to 0 and adds no rows.
            if (sres != "True")
            {
                iinitksk = 0;
            }
            else
            {
                // Rows are appended to whatever dataGridView2 already holds. Each new row starts
                // with smzt2 and sbbz2 set to "0" until the status pass below corrects them.
                for (int i = 0; i < resultarr.Count; i++)
                {
                    JObject obj = (JObject)resultarr[i];
                    String srowksh = obj["KSH"].ToString();
                    String sxm = obj["XM"].ToString();
                    String szh = obj["ZH"].ToString();
                    String sSmzt = "0";
                    sZzdm = obj["ZZDM"].ToString();
                    // The ihdksk 0 query selects no KMDM column, so those rows inherit the subject
                    // found by the lookup or passed in.
                    sbkm = obj["KMDM"] == null ? sbkm : obj["KMDM"].ToString();
                    int lvrow = dataGridView2.Rows.Add();
                    dataGridView2.Rows[lvrow].Cells[0].Value = srowksh;
                    dataGridView2.Rows[lvrow].Cells[1].Value = sxm;
                    // The school column shows the organisation name returned by getzzmc, not the
                    // code.
                    dataGridView2.Rows[lvrow].Cells["xx2"].Value = getzzmc(sZzdm);
                    dataGridView2.Rows[lvrow].Cells["kc2"].Value = obj["KC"].ToString();
                    dataGridView2.Rows[lvrow].Cells["smzt2"].Value = sSmzt;
                    dataGridView2.Rows[lvrow].Cells["sbbz2"].Value = sSmzt;
                    dataGridView2.Rows[lvrow].Cells["KMDM2"].Value = sbkm;

                }
            }           
            int iscj = 0;
            // This pass covers every roster row, including rows added before this call. getsmzt
            // supplies the scan status for each number and subject. Any value other than "0" also
            // sets sbbz2 to "1", so the entry counts as already taken, and iscj counts those rows.
            for (int k = 0; k < dataGridView2.RowCount; k++)
            {
                string sxmkmdm2 = dataGridView2.Rows[k].Cells["KMDM2"].Value.ToString();
                string sxmksh = dataGridView2.Rows[k].Cells[0].Value.ToString();
                string ssmzt = getsmzt(sxmksh, sxmkmdm2);
                if (ssmzt != "0")
                {
                    iscj++;
                    dataGridView2.Rows[k].Cells["sbbz2"].Value = "1";
                }
                dataGridView2.Rows[k].Cells["smzt2"].Value = ssmzt;
            }
            string skc = "";
            skc = string.Format("考场:{0};共:{1};", sKC, dataGridView2.RowCount);

        }

        /// <summary>
        /// Fills row irowindex of dataGridView1 with examinee details and an sbbz code taken from
        /// the roster in dataGridView2. The codes written here are 2 for a repeated number, 3 for
        /// already scanned, 4 for not found, 7 for a first pass with an unmatched subject, and 9
        /// for matched or accepted. Earlier rows may also be rewritten as repeats.
        /// </summary>
        private void findkshinkslb(int irowindex, int findindex = 0,int irto = 0)
        { 
            // With fjgk set to "1", the simpler exact-subject matcher handles the row instead.
            if (getpara.fjgk == "1")
            {
                findkshinkslb2(irowindex);
                return;
            }
            // sbksh holds either the recognised number or the marker text the worker writes when
            // recognition fails.
            string sbksh = dataGridView1.Rows[irowindex].Cells["sbksh"].Value.ToString();
            string ssbbz = dataGridView1.Rows[irowindex].Cells["sbbz"].Value.ToString();
            int kk;
            if (sbksh == "扫描图像无法识别")
            {
                return;
            }
            string pagenum = dataGridView1.Rows[irowindex].Cells["pagenum"].Value.ToString();
            string skmdm = dataGridView1.Rows[irowindex].Cells["kmdm"].Value.ToString();
            int ifindkm = 0;//是否找到科目
            bool bfullkmdm=true;
            // kmExists decides whether the recognised code is a full subject code. In
            // mixed-subject mode (bkmhs), a full code must equal an entry of lskminit, while a
            // partial code only needs to be contained in one; for example, a partial 03 matches an
            // entry 1003. Without mixing, the code must equal the current subject, or the row gets
            // kmbz 0 and a wrong-subject text and processing stops.
            if(skmdm!="")
            {
                bfullkmdm=kmExists(skmdm);
                if(getpara.bkmhs)
                {
                    if(bfullkmdm)//传入为四位科目代码
                    {
                    for (kk = 0; kk < lskminit.Count; kk++)
                    {
                        if (skmdm == lskminit[kk].ToString())
                        {
                            ifindkm = 1;
                            break;
                        }
                    }
                
                    }else
                    {
                        for(kk=0;kk<lskminit.Count;kk++)
                        {
                            if(lskminit[kk].ToString().Contains(skmdm))
                            {
                              ifindkm = 1;
                              break;
                            }
                        }
                    }
                
                }else//不混合科目
                {
                    ifindkm = 1;
                    if(skmdm!=getpara.scurkmdm )
                    {
                        dataGridView1.Rows[irowindex].Cells["kmbz"].Value = "0";
                        dataGridView1.Rows[irowindex].Cells["xm"].Value = "科目不正确";
                        return;
                    }
                }
            }else
            {
                ifindkm = 1; //没有科目则默认为第一科目
            }
            // An unmatched subject takes two passes. The first call sets sbbz to 7, and only a
            // later call on a row already at 7 turns it into 4 with the not-found text.
            if (ifindkm==0)
            {
                if (ssbbz == "7")
                {
                    dataGridView1.Rows[irowindex].Cells["xm"].Value = "未找到此考号";
                    dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "4";
                    return;
                }
                else
                {
                    dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "7";
                    return;
                }
            }
     
            bool bfindksh = false;
            for (int i=0; i < dataGridView2.RowCount; i++)
            {
                string s = dataGridView2.Rows[i].Cells[0].Value.ToString();
                string smkmdm=dataGridView2.Rows[i].Cells["KMDM2"].Value.ToString();
                // && binds tighter than ||, so a roster row matches on number alone when the
                // scanned subject is empty, on an exact subject when the code is full, and on
                // containment when it is partial. The loop stops at the first match that is
                // handled.
                if (sbksh == s && skmdm == "" || ( bfullkmdm && sbksh == s && skmdm == smkmdm)||(!bfullkmdm && sbksh == s && smkmdm.Contains(skmdm)))
                {
                    bfindksh = true;
                    // A roster status of 1 or 2 means the examinee was already scanned, so the row
                    // gets sbbz 3 and the roster entry's sbbz2 is left unchanged.
                    if (dataGridView2.Rows[i].Cells["smzt2"].Value.ToString() == "1" || dataGridView2.Rows[i].Cells["smzt2"].Value.ToString() == "2")
                    {
                        dataGridView1.Rows[irowindex].Cells["xm"].Value = "已扫描";
                        dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "3";
                        break;
                    }
                    else
                    {
                        bool isrhao = false;
                        // Searches earlier scanned rows for duplicates, and is skipped entirely
                        // when stydkt is "2". Each earlier row that repeats the number and page,
                        // and also the subject when there is one key per subject, is rewritten as
                        // a repeat with sbbz 2. isrhao records that such a row was found.
                        for (int j = 0; j < irowindex; j++)
                        {
                            if (getpara.stydkt != "2")
                            {
                                if (getpara.icurkmkeycnt == 1)
                                {
                                    if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == sbksh && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == pagenum && dataGridView1.Rows[j].Cells["kmdm"].Value.ToString() == skmdm)
                                    {
                                        dataGridView1.Rows[j].Cells["xm"].Value = "重号";
                                        dataGridView1.Rows[j].Cells["sbbz"].Value = "2";
                                        isrhao = true;
                                    }
                                }
                                else//多科则必须加上只允许前两科为一个考生分包的情况
                                {
                                    // Two rows are taken as the two sheets of one examinee when
                                    // they have the same number, both read as pages 1,2, and the
                                    // current row has an odd index directly after the other. In
                                    // that case the current row becomes 3,4, instead of being
                                    // flagged as a repeat. For example, rows 4 and 5 both reading
                                    // 1,2, leave row 5 as 3,4,.
                                    if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == sbksh && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == "1,2," && irowindex % 2 == 1 && (j + 1) == irowindex && pagenum == "1,2,")
                                    {
                                        //是同一个重叠扫描图像
                                        dataGridView1.Rows[irowindex].Cells["pagenum"].Value = "3,4,";
                                    }
                                    else if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == sbksh && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == pagenum)
                                    {
                                        dataGridView1.Rows[j].Cells["xm"].Value = "重号";
                                        dataGridView1.Rows[j].Cells["sbbz"].Value = "2";
                                        isrhao = true;
                                    }
                                }
                            }
                        }
                        // A correction flag of 1 makes the current row win. Later rows with the
                        // same number and page become repeats, and this row takes the roster
                        // details even if earlier repeats were found.
                        if (dataGridView1.Rows[irowindex].Cells["gjzzjbz"].Value.ToString() == "1")
                        {
                            if (getpara.stydkt != "2")
                            {
                                for (int j = irowindex + 1; j < dataGridView1.RowCount; j++)
                                {
                                    if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == sbksh && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == pagenum)
                                    {
                                        dataGridView1.Rows[j].Cells["xm"].Value = "重号";
                                        dataGridView1.Rows[j].Cells["sbbz"].Value = "2";
                                    }
                                }
                            }
                        

                        dataGridView1.Rows[irowindex].Cells["xm"].Value = dataGridView2.Rows[i].Cells["xm2"].Value.ToString();
                        dataGridView1.Rows[irowindex].Cells["xx"].Value = dataGridView2.Rows[i].Cells["xx2"].Value.ToString();
                        dataGridView1.Rows[irowindex].Cells["kch"].Value = dataGridView2.Rows[i].Cells["kc2"].Value.ToString();
                        dataGridView1.Rows[irowindex].Cells["zh"].Value = dataGridView2.Rows[i].Cells["zh2"].Value.ToString();
                        // sbbz 9 marks the scan as matched, and sbbz2 "1" on the roster row
                        // records that this examinee has been claimed in the current batch.
                        dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "9";
                            // When the scanned subject code was partial, it is replaced by the
                            // roster row's full code.
                            if(!bfullkmdm)
                            dataGridView1.Rows[irowindex].Cells["kmdm"].Value = dataGridView2.Rows[i].Cells["kmdm2"].Value.ToString();
                            dataGridView2.Rows[i].Cells["sbbz2"].Value = "1";
                            break;
                        }
                        else
                        {
                            //是重号字样则认定为重号，不更改扫描状态
                            if (isrhao)
                            {
                                // Without a correction flag, a repeat found earlier marks this row
                                // as a repeat as well and resets the roster row's sbbz2 to "0".
                                // Neither scan then holds the claim.
                                dataGridView1.Rows[irowindex].Cells["xm"].Value = "重号";
                                dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "2";
                                dataGridView2.Rows[i].Cells["sbbz2"].Value = "0";
                                break;
                            }
                            else
                            {
                                // With no repeat, the row copies name, school, room and seat from
                                // the roster and claims that roster entry.
                                dataGridView1.Rows[irowindex].Cells["xm"].Value = dataGridView2.Rows[i].Cells["xm2"].Value.ToString();
                                dataGridView1.Rows[irowindex].Cells["xx"].Value = dataGridView2.Rows[i].Cells["xx2"].Value.ToString();
                                dataGridView1.Rows[irowindex].Cells["kch"].Value = dataGridView2.Rows[i].Cells["kc2"].Value.ToString();
                                dataGridView1.Rows[irowindex].Cells["zh"].Value = dataGridView2.Rows[i].Cells["zh2"].Value.ToString();
                                dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "9";
                                if(!bfullkmdm)
                                dataGridView1.Rows[irowindex].Cells["kmdm"].Value = dataGridView2.Rows[i].Cells["kmdm2"].Value.ToString();
                                dataGridView2.Rows[i].Cells["sbbz2"].Value = "1";
                                break;
                            }
                        }
              
                    }

                }
            }
            // Without a roster match and with ihdksk 1, the roster is authoritative, so the row
            // gets sbbz 4 and a message naming the scope that was searched. The name in
            // FormMain2.sxqmc is used when zzdmofxq is non-empty; for scopes other than 0, it is
            // used only when the roster itself is empty.
            if (bfindksh == false)
            {
                if (getpara.ihdksk == 1)
                {
                    if (getpara.ismkzfw == 0)
                    {
                        if(getpara.zzdmofxq.Count>0)
                           dataGridView1.Rows[irowindex].Cells["xm"].Value = FormMain2.sxqmc + "内未找到此考号";                       
                        else
                           dataGridView1.Rows[irowindex].Cells["xm"].Value = "未找到此考号";
                    }
                    else if (getpara.ismkzfw == 1)
                    {
                        if(dataGridView2.RowCount==0 && getpara.zzdmofxq.Count > 0)
                          dataGridView1.Rows[irowindex].Cells["xm"].Value = FormMain2.sxqmc+"内未找到此考号";
                        else
                          dataGridView1.Rows[irowindex].Cells["xm"].Value = "当前学校未找到此考号";
                    }
                    else
                    {
                        if (dataGridView2.RowCount == 0 && getpara.zzdmofxq.Count > 0)
                         dataGridView1.Rows[irowindex].Cells["xm"].Value = FormMain2.sxqmc+"内未找到此考号";
                        else
                         dataGridView1.Rows[irowindex].Cells["xm"].Value = "当前考场未找到此考号";
                    }
                    dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "4";
                    // With two keys per subject, the relabelling for paired sheets still runs, so
                    // a rejected second sheet still shows pages 3,4,.
                    if (getpara.icurkmkeycnt == 2)
                    {
                        for (int j = 0; j < irowindex; j++)
                        {
                            if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == sbksh && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == "1,2," && irowindex % 2 == 1 && (j + 1) == irowindex && pagenum == "1,2,")
                            {
                                //是同一个重叠扫描图像
                                dataGridView1.Rows[irowindex].Cells["pagenum"].Value = "3,4,";
                            }
                        }
                    }
                }
                else
                {
                    // Without an authoritative roster, the number is accepted with an empty name
                    // and sbbz 9, and only the repeat checks can change that. Unlike the matched
                    // path, these checks run whatever the value of stydkt.
                    dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "9";
                    dataGridView1.Rows[irowindex].Cells["xm"].Value = "";
                    bool isrhao = false;
                    for (int j = 0; j < irowindex; j++)
                    {

                        if (getpara.icurkmkeycnt == 1)
                        {
                            if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == sbksh && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == pagenum)
                            {
                                dataGridView1.Rows[j].Cells["xm"].Value = "重号";
                                dataGridView1.Rows[j].Cells["sbbz"].Value = "2";
                                isrhao = true;
                            }
                        }
                        else//多科则必须加上只允许前两科为一个考生分包的情况
                        {
                            if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == sbksh && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == "1,2," && irowindex % 2 == 1 && (j + 1) == irowindex && pagenum == "1,2,")
                            {
                                //是同一个重叠扫描图像
                                dataGridView1.Rows[irowindex].Cells["pagenum"].Value = "3,4,";
                            }
                            else if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == sbksh && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == pagenum)
                            {
                                dataGridView1.Rows[j].Cells["xm"].Value = "重号";
                                dataGridView1.Rows[j].Cells["sbbz"].Value = "2";
                                isrhao = true;
                            }
                        }

                    }
                    // As in the matched path, a correction flag keeps this row at 9 and turns
                    // later rows with the same number and page into repeats.
                    if (dataGridView1.Rows[irowindex].Cells["gjzzjbz"].Value.ToString() == "1")
                    {
                        for (int j = irowindex + 1; j < dataGridView1.RowCount; j++)
                        {
                            if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == sbksh && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == pagenum)
                            {
                                dataGridView1.Rows[j].Cells["xm"].Value = "重号";
                                dataGridView1.Rows[j].Cells["sbbz"].Value = "2";
                            }
                        }
                        dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "9";
                    }
                    else
                    {
                        //是重号字样则认定为重号，不更改扫描状态
                        if (isrhao)
                        {
                            dataGridView1.Rows[irowindex].Cells["xm"].Value = "重号";
                            dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "2";
                        }
                        else
                        {
                            dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "9";
                        }
                    }
                }
            }
            // With findindex 0, a row that did not end at 9 is queued into listindex_zennerix as
            // its index text, but only when ikeytype is 2 and KGTSBFS is 3, 4 or 5.
            string ssbbzn= dataGridView1.Rows[irowindex].Cells["sbbz"].Value.ToString();
            if( findindex == 0)
            {
                if(ssbbzn !="9" && ikeytype == 2 &&  (KGTSBFS == "3" || KGTSBFS == "4" || KGTSBFS == "5"))
                {
                    listindex_zennerix.Add(irowindex.ToString());
                    return;
                }

            }
            else if(findindex == 2)
            {
                if (ssbbzn == "9" || ssbbzn=="2" )
                {
                    if (irto == 1)
                    {
                        string ssk = dataGridView1.Rows[irowindex].Cells[1].Value.ToString(), sxm = dataGridView1.Rows[irowindex].Cells[2].Value.ToString();
                    }
                }

            }
            
        }

        /// <summary>
        /// Simpler matcher used when fjgk is "1". It does no subject pre-check, and a roster row
        /// must match the scanned subject exactly unless the scanned subject is empty. A matched
        /// row always takes the roster's subject code. It writes the same sbbz codes as
        /// findkshinkslb but never copies the seat, and a missing number always gets one fixed
        /// message.
        /// </summary>
        private void findkshinkslb2(int irowindex)
        {
            string sbksh = dataGridView1.Rows[irowindex].Cells["sbksh"].Value.ToString();
            string ssbbz = dataGridView1.Rows[irowindex].Cells["sbbz"].Value.ToString();
            if (sbksh == "扫描图像无法识别")
            {
                return;
            }
            string pagenum = dataGridView1.Rows[irowindex].Cells["pagenum"].Value.ToString();
            string skmdm = dataGridView1.Rows[irowindex].Cells["kmdm"].Value.ToString();
            bool bfindksh = false;
            for (int i = 0; i < dataGridView2.RowCount; i++)
            {
                string s = dataGridView2.Rows[i].Cells[0].Value.ToString();
                string skmdm2 = dataGridView2.Rows[i].Cells["KMDM2"].Value.ToString();
                // As in findkshinkslb, the && pairs bind first, so an empty scanned subject
                // matches on number alone.
                if (sbksh == s && skmdm == "" || (sbksh == s && skmdm == skmdm2))
                {
                    bfindksh = true;
                    if (dataGridView2.Rows[i].Cells["smzt2"].Value.ToString() == "1" || dataGridView2.Rows[i].Cells["smzt2"].Value.ToString() == "2")
                    {
                        dataGridView1.Rows[irowindex].Cells["xm"].Value = "已扫描";
                        dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "3";
                        break;
                    }
                    else
                    {
                        bool isrhao = false;
                        // The duplicate rules are the same as in findkshinkslb. Earlier rows with
                        // the same number and page become repeats unless stydkt is "2", and
                        // odd-index consecutive 1,2, pairs are relabelled 3,4, when there are
                        // several keys per subject.
                        for (int j = 0; j < irowindex; j++)
                        {
                            if (getpara.stydkt != "2")
                            {
                                if (getpara.icurkmkeycnt == 1)
                                {
                                    if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == sbksh && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == pagenum && dataGridView1.Rows[j].Cells["kmdm"].Value.ToString() == skmdm)
                                    {
                                        dataGridView1.Rows[j].Cells["xm"].Value = "重号";
                                        dataGridView1.Rows[j].Cells["sbbz"].Value = "2";
                                        isrhao = true;
                                    }
                                }
                                else//多科则必须加上只允许前两科为一个考生分包的情况
                                {
                                    if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == sbksh && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == "1,2," && irowindex % 2 == 1 && (j + 1) == irowindex && pagenum == "1,2,")
                                    {
                                        //是同一个重叠扫描图像
                                        dataGridView1.Rows[irowindex].Cells["pagenum"].Value = "3,4,";
                                    }
                                    else if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == sbksh && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == pagenum)
                                    {
                                        dataGridView1.Rows[j].Cells["xm"].Value = "重号";
                                        dataGridView1.Rows[j].Cells["sbbz"].Value = "2";
                                        isrhao = true;
                                    }
                                }
                            }
                        }
                        // The correction flag lets this row claim the roster entry and push the
                        // repeat mark onto later rows with the same number and page.
                        if (dataGridView1.Rows[irowindex].Cells["gjzzjbz"].Value.ToString() == "1")
                        {
                            if (getpara.stydkt != "2")
                            {
                                for (int j = irowindex + 1; j < dataGridView1.RowCount; j++)
                                {
                                    if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == sbksh && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == pagenum)
                                    {
                                        dataGridView1.Rows[j].Cells["xm"].Value = "重号";
                                        dataGridView1.Rows[j].Cells["sbbz"].Value = "2";
                                    }
                                }
                            }
                            dataGridView1.Rows[irowindex].Cells["xm"].Value = dataGridView2.Rows[i].Cells[1].Value.ToString();
                            dataGridView1.Rows[irowindex].Cells["xx"].Value = dataGridView2.Rows[i].Cells["xx2"].Value.ToString();
                            dataGridView1.Rows[irowindex].Cells["kch"].Value = dataGridView2.Rows[i].Cells["kc2"].Value.ToString();
                            dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "9";

                            dataGridView2.Rows[i].Cells["sbbz2"].Value = "1";
                            // Copying the roster's code into kmdm fills in a subject when the
                            // scanned one was empty.
                            dataGridView1.Rows[irowindex].Cells["kmdm"].Value = skmdm2;
                            break;
                        }
                        else
                        {
                            //是重号字样则认定为重号，不更改扫描状态
                            if (isrhao)
                            {
                                dataGridView1.Rows[irowindex].Cells["xm"].Value = "重号";
                                dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "2";
                                dataGridView2.Rows[i].Cells["sbbz2"].Value = "0";
                                break;
                            }
                            else
                            {
                                dataGridView1.Rows[irowindex].Cells["xm"].Value = dataGridView2.Rows[i].Cells[1].Value.ToString();
                                dataGridView1.Rows[irowindex].Cells["xx"].Value = dataGridView2.Rows[i].Cells["xx2"].Value.ToString();
                                dataGridView1.Rows[irowindex].Cells["kch"].Value = dataGridView2.Rows[i].Cells["kc2"].Value.ToString();
                                dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "9";
                                dataGridView2.Rows[i].Cells["sbbz2"].Value = "1";
                                dataGridView1.Rows[irowindex].Cells["kmdm"].Value = skmdm2;
                                break;
                            }
                        }

                    }
                }
            }
            if (bfindksh == false)
            {
                // With ihdksk 1, a number absent from the loaded roster is rejected with sbbz 4,
                // whatever the scope mode.
                if (getpara.ihdksk == 1)
                {
                    dataGridView1.Rows[irowindex].Cells["xm"].Value = "本场未找到此考号";
                    dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "4";
                    if (getpara.icurkmkeycnt == 2)
                    {
                        for (int j = 0; j < irowindex; j++)
                        {
                            if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == sbksh && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == "1,2," && irowindex % 2 == 1 && (j + 1) == irowindex && pagenum == "1,2,")
                            {
                                //是同一个重叠扫描图像
                                dataGridView1.Rows[irowindex].Cells["pagenum"].Value = "3,4,";
                            }
                        }
                    }
                }
                else
                {
                    // Otherwise the number is accepted as in findkshinkslb. Repeats are still
                    // detected against earlier rows and, under a correction flag, against later
                    // rows.
                    dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "9";
                    dataGridView1.Rows[irowindex].Cells["xm"].Value = "";
                    bool isrhao = false;
                    for (int j = 0; j < irowindex; j++)
                    {

                        if (getpara.icurkmkeycnt == 1)
                        {
                            if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == sbksh && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == pagenum)
                            {
                                dataGridView1.Rows[j].Cells["xm"].Value = "重号";
                                dataGridView1.Rows[j].Cells["sbbz"].Value = "2";
                                isrhao = true;
                            }
                        }
                        else//多科则必须加上只允许前两科为一个考生分包的情况
                        {
                            if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == sbksh && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == "1,2," && irowindex % 2 == 1 && (j + 1) == irowindex && pagenum == "1,2,")
                            {
                                //是同一个重叠扫描图像
                                dataGridView1.Rows[irowindex].Cells["pagenum"].Value = "3,4,";
                            }
                            else if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == sbksh && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == pagenum)
                            {
                                dataGridView1.Rows[j].Cells["xm"].Value = "重号";
                                dataGridView1.Rows[j].Cells["sbbz"].Value = "2";
                                isrhao = true;
                            }
                        }

                    }
                    if (dataGridView1.Rows[irowindex].Cells["gjzzjbz"].Value.ToString() == "1")
                    {
                        for (int j = irowindex + 1; j < dataGridView1.RowCount; j++)
                        {
                            if (dataGridView1.Rows[j].Cells["sbksh"].Value.ToString() == sbksh && dataGridView1.Rows[j].Cells["pagenum"].Value.ToString() == pagenum)
                            {
                                dataGridView1.Rows[j].Cells["xm"].Value = "重号";
                                dataGridView1.Rows[j].Cells["sbbz"].Value = "2";
                            }
                        }
                        dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "9";
                    }
                    else
                    {
                        //是重号字样则认定为重号，不更改扫描状态
                        if (isrhao)
                        {
                            dataGridView1.Rows[irowindex].Cells["xm"].Value = "重号";
                            dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "2";
                        }
                        else
                        {
                            dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "9";
                        }
                    }
                }
            }
        }

        //监听合成子线程
        private void FunRegKsh()
        {
            string ss = "";
            string sq = "";
            int retVal = -1;

            // SetLswy receives 1 when SMSBCWYXTJ is "0" and 0 otherwise. It is set once before the
            // loop, so a change during scanning does not affect this run.
            if (getpara.SMSBCWYXTJ == "0")//--允许纠错
            {
                LoadDll.SetLswy(1);
            }
            else
            {
                LoadDll.SetLswy(0);//--不允许纠错
                
            }
            // Consumer loop over listindex, which holds dataGridView1 row indexes as strings and
            // is read from the front, so rows are handled in queue order. When the queue is empty
            // the loop sleeps 100 ms, and it exits only once bscanning is false, so rows queued
            // before scanning stops are still processed.
            while (true)
            {
                if (listindex.Count > 0)
                {
                    try
                    { 
                      
                        int i =System.Convert.ToInt32( listindex[0].ToString());
                        // Cells 1 and 2 of the row hold the front and back image paths.
                        ss = dataGridView1.Rows[i].Cells[1].Value.ToString();
                        sq = dataGridView1.Rows[i].Cells[2].Value.ToString();
                        // With iomrdtk 1, only the front image is loaded through LoadOmrJpgFile.
                        // Any return other than 20299 marks the row unreadable with sbbz 5, and
                        // the matchers above then skip it.
                        if (getpara.iomrdtk == 1)
                        {
                            retVal = LoadDll.LoadOmrJpgFile(ss);
                            if (retVal != 20299)
                            {
                                dataGridView1.Rows[i].Cells["sbbz"].Value = "5";
                                dataGridView1.Rows[i].Cells["sbksh"].Value = "扫描图像无法识别";
                            }
                            else
                            {
                                ProcRecvDataRegOMR(i);
                            }
                        }
                        else
                        {
                            // Recognises both sides. A negative return sets sbbz 5 and a message
                            // chosen by code: -1 to -4 each have their own text, and any other
                            // negative value gets the unreadable text.
                            retVal = LoadDll.RegFullFile(ss, sq, 150, 3);
                            
                            if (retVal < 0)
                            {
                                dataGridView1.Rows[i].Cells["sbbz"].Value = "5";
                                if (getpara.bsbksh)
                                {
                                    switch (retVal)
                                    //                        IMGNEAR = -1;  //扫描图像无法识别
                                    //IMGDIFF = -2;  //图像尺寸不匹配
                                    //IMGDIFFSIDE = -3;  //正反面图像尺寸不匹配
                                    //IMGDIFFBATCH = -4;  //同批次图像尺寸不匹配
                                    {
                                        case -1:
                                            dataGridView1.Rows[i].Cells["sbksh"].Value = "扫描图像无法识别";
                                            break;
                                        case -2:
                                            dataGridView1.Rows[i].Cells["sbksh"].Value = "图像尺寸不匹配";
                                            break;
                                        case -3:
                                            dataGridView1.Rows[i].Cells["sbksh"].Value = "正反面图像尺寸不匹配";
                                            break;
                                        case -4:
                                            dataGridView1.Rows[i].Cells["sbksh"].Value = "同批次图像尺寸不匹配";
                                            break;
                                        default:
                                            dataGridView1.Rows[i].Cells["sbksh"].Value = "扫描图像无法识别";
                                            break;
                                    }
                                }
                                else
                                {
                                    // When bsbksh is false, the message goes into cell 1 rather
                                    // than sbksh, replacing the front image path held there.
                                    switch (retVal)
                                    //                        IMGNEAR = -1;  //扫描图像无法识别
                                    //IMGDIFF = -2;  //图像尺寸不匹配
                                    //IMGDIFFSIDE = -3;  //正反面图像尺寸不匹配
                                    //IMGDIFFBATCH = -4;  //同批次图像尺寸不匹配
                                    {
                                        case -1:
                                            dataGridView1.Rows[i].Cells[1].Value = "扫描图像无法识别";
                                            break;
                                        case -2:
                                            dataGridView1.Rows[i].Cells[1].Value = "图像尺寸不匹配";
                                            break;
                                        case -3:
                                            dataGridView1.Rows[i].Cells[1].Value = "正反面图像尺寸不匹配";
                                            break;
                                        case -4:
                                            dataGridView1.Rows[i].Cells[1].Value = "同批次图像尺寸不匹配";
                                            break;
                                        default:
                                            dataGridView1.Rows[i].Cells[1].Value = "扫描图像无法识别";
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                // A non-negative result is processed only when bsbksh is set. A
                                // positive one also saves the converted front and back images, and
                                // a failed save only shows a message naming the file to rescan.
                                if (getpara.bsbksh)
                                {
                                    ProcRecvDataRegMode(i);
                                    if (retVal > 0)//保存格式转换后的扫描图像
                                    {
                                        int iret = 0;
                                        iret = LoadDll.SaveFullImg('A', ss, 1);
                                        if (iret < 0) { MessageBox.Show("文件存储失败，请重扫：" + ss); }
                                        iret = LoadDll.SaveFullImg('B', sq, 1);
                                        if (iret < 0) { MessageBox.Show("文件存储失败，请重扫：" + sq); }
                                    }
                                }
                            }
                        }
                    
                        // The index is removed both on success and in the catch, so a row that
                        // throws is dropped rather than retried and cannot stall the queue.
                        listindex.RemoveAt(0);
                    }
                    catch (Exception e)
                    {
                        listindex.RemoveAt(0);
                    }
                }
                else
                {
                    if (getpara.bscanning==false)
                    {
                        break;
                    }
                    else {
                        System.Threading.Thread.Sleep(100);
                    }
                }
            }
            System.Threading.Thread.Sleep(100);
            // After a short pause, _ThreadFunRegKsh is cleared to show the worker has ended.
            _ThreadFunRegKsh = null;
        }

        /// <summary>
        /// Doubles backslashes and single quotes so that a value can sit inside a quoted SQL
        /// literal: it's becomes it''s, and a\b becomes a\\b. A null value is returned as null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

    }
}
