/*
 * Parses a JSON answer-sheet description and gathers into the static jsnKh the first value of each
 * mark array found under the omrKh lists of the gsdy entries. The caller gets a status code and
 * then reads jsnKh. jsnKh is emptied at the start of every call, so a failed parse leaves it empty
 * or only partly built.
 */
using System;


using System.Windows.Forms;


namespace HTTPScan
{
    class ReadRegedJsn
    {
        /// <summary>
        /// Result of the most recent readjsonforkh call. It is set back to empty when that call
        /// starts.
        /// </summary>
        public static string jsnKh = "";

        /// <summary>
        /// Returns -1 for an empty string, -2 if parsing fails or a required key (dtkzs, gsdy) is
        /// missing, and 0 otherwise. The side argument is not read. A null jsonStr is not equal to
        /// the empty string, so it goes on to the parse.
        /// </summary>
        public static int readjsonforkh(string jsonStr, string side)
        {
            jsnKh = "";
            if (jsonStr == "")
            {
                return -1;
            }

            try
            {

                // A top-level array or scalar gives null here. The dtkzs lookup then throws into
                // the outer catch, which returns -2.
                Newtonsoft.Json.Linq.JObject jsobj = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr) as Newtonsoft.Json.Linq.JObject;


                try
                {
                    string ksmc = jsobj["ksmc"].ToString();
                    string kmmc = jsobj["kmmc"].ToString();
                }
                catch
                {

                }
                // dtkzs must exist and hold an integer string, or the method returns -2. Its value
                // is not used further.
                string dtkzs = jsobj["dtkzs"].ToString();
                int alldtkzs = Convert.ToInt32(dtkzs);

                Newtonsoft.Json.Linq.JArray subjectArray = (Newtonsoft.Json.Linq.JArray)jsobj["gsdy"];
                int countOfgsdy = subjectArray.Count;

                try
                {
                    string dtklx = jsobj["dtklx"].ToString();  //2018.4.9新加----------------主观题变宽
                }
                catch
                {

                }

                for (int isub = 0; isub < countOfgsdy; isub++)
                {
                    Newtonsoft.Json.Linq.JObject gsdyItem = subjectArray[isub] as Newtonsoft.Json.Linq.JObject;

                    Newtonsoft.Json.Linq.JArray FrontomrKhArray = (Newtonsoft.Json.Linq.JArray)gsdyItem["omrKh"];

                    if (FrontomrKhArray != null)
                    {
                        int countRsex = FrontomrKhArray.Count;
                        jsnKh = "";
                        for (int idky = 0; idky < countRsex; idky++)
                        {
                            Newtonsoft.Json.Linq.JObject signItem = (Newtonsoft.Json.Linq.JObject)FrontomrKhArray[idky];
                            try
                            {
                                Newtonsoft.Json.Linq.JArray signjob = (Newtonsoft.Json.Linq.JArray)signItem["mark"];
                                // Takes element [0][0] of each mark array, and a missing or empty
                                // mark skips only that item. jsnKh is reset for every gsdy entry
                                // that has omrKh, so it ends with the marks of the last such
                                // entry. For example, entries whose marks are 1,2 and then 3 leave
                                // "3".
                                jsnKh += signjob[0][0].ToString();
                            }
                            catch
                            {

                            }
                        }
                    }

                    
                }
                return 0;
            }
            catch
            {
                return -2;
            }

        }
      
    }
}
