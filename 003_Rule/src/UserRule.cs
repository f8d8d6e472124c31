/*
 * Sets up a simulated race and records each finish in an encrypted result file. CreateGame builds
 * and configures the CLSGame held in Owner. CreateEvent needs Owner and its scene to be in place;
 * it hooks the start and end identify points, and DeleteEvent unhooks them. When the end point
 * reports an arrival, EndPoint_Arraved closes every robot's controller, records each robot through
 * WriteResult and then stops the clock. The result file is XML that CLSDESCrypt encrypts with DES
 * and encodes as Base64 under the shared key, so each update decrypts the whole file, adds one
 * node and rewrites it.
 */
using System;
using System.Collections;
using System.Text;
using NSTRSS.GameLib;
using NSTRSS.RobotGraphic;
using System.IO;
using System.Xml;
using System.Security.Cryptography;

namespace Rule
{
    public class UserRule
    {
        #region 变量
        /// <summary>
        /// Key for CLSDESCrypt; it is turned back into a string on each call and only its first
        /// eight characters are used, so it must hold at least eight.
        /// </summary>
        private static byte[] keys = Encoding.ASCII.GetBytes("KEY_HERE");
        /// <summary>
        /// Game built by CreateGame; the event methods read its scene and clock, and CreateEvent
        /// and DeleteEvent do nothing while it is null.
        /// </summary>
        public CLSGame Owner = null;
        /// <summary>
        /// False while CreateGame is applying settings to Owner, true once every setting is
        /// applied.
        /// </summary>
        public bool IsSetFinish = false;
        public ArrayList EventList = null;
        /// <summary>
        /// Handlers are kept in fields so DeleteEvent can detach the same handlers that CreateEvent
        /// attached.
        /// </summary>
        IdentifyPointStateChangeHandler StartLeaved;
        IdentifyPointStateChangeHandler StopArraved;
        #endregion

        #region 系统函数
        public UserRule()
        {
        }
        #endregion

        #region 成员函数
        /// <summary>
        /// 声音提示
        /// </summary>
        /// <param name="beepType">提示声音类型，有0,16,32,48四种声音</param>
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "MessageBeep")]
        private static extern bool MessageBeep(uint beepType);

        /// <summary>
        /// 创建比赛
        /// </summary>
        /// <returns>创建后比赛物理实体指针</returns>
        public CLSGame CreateGame()
        {
            IsSetFinish = false;
            Owner = new CLSGame();
            Owner.SetRuleMemo("机器人到达终点以后，系统将自动停止计时，并将结果写入文件Result.rlt,如果下次仿真运行前不删除该文件(Result.rlt),则成绩将自动追加到该文件." +
                "该Result.rlt文件必须使用结果察看工具\"结果察看.exe\"察看.");
            Owner.SetTeamsCount(1, 1);
            Owner.SetMotorCount(4);
            Owner.SetAnalogSensorCount(4);
            Owner.SetDigitalSensorCount(0);
            Owner.SetWheelCount(4);
            Owner.SetZMotorRoundPerSec(4);
            Owner.SetNormalMotorRoundPerSec(50);
            IsSetFinish = true;
            return Owner;
        }
        /// <summary>
        /// 设置比赛事件
        /// </summary>
        public void CreateEvent()
        {
            if (Owner != null)
            {
                // Scans every scene object; only identify points of type Start or End get a
                // handler, and all other objects are skipped.
                for (int i = 0; i < Owner.Scene.AllSceneObjects.RenderObjects.Count; i++)
                {
                    if (Owner.Scene.AllSceneObjects.RenderObjects[i] is CLSIdentifyPoint)
                    {
                        CLSIdentifyPoint point = (CLSIdentifyPoint)Owner.Scene.AllSceneObjects.RenderObjects[i];
                        if (point.PointType == IdentifyPointType.Start)
                        {
                            StartLeaved = new IdentifyPointStateChangeHandler(StartPoint_Leaved);
                            point.OnIdentifyPointStateChange += StartLeaved;
                        }
                        else if (point.PointType == IdentifyPointType.End)
                        {
                            StopArraved = new IdentifyPointStateChangeHandler(EndPoint_Arraved);
                            point.OnIdentifyPointStateChange += StopArraved;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 删除比赛事件
        /// </summary>
        public void DeleteEvent()
        {
            if (Owner != null)
            {
                // Repeats CreateEvent's scan so each point loses the handler it was given; before
                // CreateEvent runs, the fields are null and removing them changes nothing.
                for (int i = 0; i < Owner.Scene.AllSceneObjects.RenderObjects.Count; i++)
                {
                    if (Owner.Scene.AllSceneObjects.RenderObjects[i] is CLSIdentifyPoint)
                    {
                        CLSIdentifyPoint point = (CLSIdentifyPoint)Owner.Scene.AllSceneObjects.RenderObjects[i];
                        if (point.PointType == IdentifyPointType.Start)
                        {
                            point.OnIdentifyPointStateChange -= StartLeaved;
                        }
                        else if (point.PointType == IdentifyPointType.End)
                        {
                            point.OnIdentifyPointStateChange -= StopArraved;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 计时起点状态变化处理
        /// </summary>
        private void StartPoint_Leaved(CLSIdentifyPoint sender, object arriveObj, ActionState arriveObjState)
        {
        }
        /// <summary>
        /// 当机器人到达终点时，比赛结束计时
        /// </summary>
        private void EndPoint_Arraved(CLSIdentifyPoint sender, object arriveObj, ActionState arriveObjState)
        {
            // The point raises this event for other state changes too; only Arrived ends the race.
            if (arriveObjState != ActionState.Arrived)
            {
                return;
            }
            // Every robot in the scene is stopped and recorded, not only the one that arrived, so
            // each robot gets its own Player entry.
            foreach (CLSRenderObject obj in Owner.Scene.AllSceneObjects.RenderObjects)
            {
                if (obj is CLSRobot)
                {
                    CLSRobot robot = (CLSRobot)obj;
                    robot.Controller.Close();
                    WriteResult(Owner, robot);
                }
            }
            // The clock stops only after the loop, so WriteResult's GetTime still reads the
            // running time.
            Owner.Time.TimeState = enumTimeState.Stop;
        }
        /// <summary>
        /// 写入结果
        /// </summary>
        /// <param name="game">游戏类</param>
        /// <param name="robot">机器人类</param>
        public void WriteResult(CLSGame game, CLSRobot robot)
        {
            // A relative name, so the file is resolved against the process's current directory.
            string sResultFileName = "Result.rlt";
            if (!File.Exists(sResultFileName))
            {
                NewResultFile(sResultFileName);
            }
            StreamReader sr = new StreamReader(sResultFileName);
            // The whole file is decrypted back to the XML that NewResultFile wrote; if decryption
            // fails, DesDecrypt throws CryptographicException out of this method.
            string sEncrXml = CLSDESCrypt.DesDecrypt(sr.ReadToEnd(), Encoding.ASCII.GetString(keys));
            sr.Close();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sEncrXml);
            XmlNode newNode = doc.CreateNode(XmlNodeType.Element, "Player", "");
            XmlAttribute attr = doc.CreateAttribute("Name");
            attr.Value = robot.Name;
            newNode.Attributes.Append(attr);
            attr = doc.CreateAttribute("Time");
            attr.Value = MSecondToTime(game.Time.GetTime());
            newNode.Attributes.Append(attr);
            // New entries are appended under the Result root, after the entries from earlier runs,
            // which is how results accumulate across runs.
            doc.SelectSingleNode("Result").AppendChild(newNode);
            sEncrXml = doc.InnerXml;
            sEncrXml = CLSDESCrypt.DesEncrypt(sEncrXml, Encoding.ASCII.GetString(keys));
            // Passing false overwrites the file with the re-encrypted document instead of
            // appending to it.
            StreamWriter sw = new StreamWriter(sResultFileName, false);
            sw.Write(sEncrXml);
            sw.Close();
        }
        /// <summary>
        /// 新建结果文件
        /// </summary>
        /// <param name="sFile">文件路径</param>
        private void NewResultFile(string sFile)
        {
            // Writes a plain XML document whose Result root holds today's date in its Time
            // attribute; the using block closes the file before it is read back.
            using (XmlTextWriter xtw = new XmlTextWriter(sFile, Encoding.Default))
            {
                xtw.Formatting = Formatting.Indented;
                xtw.Indentation = 4;
                xtw.WriteStartDocument();
                xtw.WriteStartElement("Result");
                xtw.WriteStartAttribute("Time", "");
                xtw.WriteString(DateTime.Today.ToString());
                xtw.WriteEndAttribute();
                xtw.WriteEndElement();
                xtw.WriteEndDocument();
            }

            // Reads the plain file back and replaces it with its encrypted form, which is the
            // format WriteResult decrypts; if reading throws, the method returns without rewriting
            // the file.
            StreamReader sr = null;
            string sEncrXml = string.Empty;
            try
            {
                sr = new StreamReader(sFile);
                sEncrXml = CLSDESCrypt.DesEncrypt(sr.ReadToEnd(), Encoding.ASCII.GetString(keys));
                sr.Close();
            }
            catch
            {
                return;
            }
            StreamWriter sw = new StreamWriter(sFile, false);
            sw.Write(sEncrXml);
            sw.Close();
        }
        /// <summary>
        /// 毫秒转换为时分秒格式
        /// </summary>
        /// <param name="msecond">毫秒数</param>
        /// <returns>时分秒格式</returns>
        private string MSecondToTime(long msecond)
        {
            // Each DivRem takes whole units and leaves the remainder for the next step, e.g.
            // 3723456 ms gives 1 hour, then 2 minutes, then 3 seconds, leaving 456.
            long hour = Math.DivRem(msecond, 60 * 60 * 1000, out msecond);
            long minute = Math.DivRem(msecond, 60 * 1000, out msecond);
            long second = Math.DivRem(msecond, 1000, out msecond);
            // The last field is hundredths of a second: the leftover milliseconds divided by 10,
            // so 456 becomes 45 and the result is 01:02:03:45.
            long msec = Math.DivRem(msecond, 10, out msecond);

            // Each part is padded to two digits; an hour count of 100 or more prints all its
            // digits.
            string sHour = hour < 10 ? "0" + hour.ToString() : hour.ToString();
            string sMinute = minute < 10 ? "0" + minute.ToString() : minute.ToString();
            string sSecond = second < 10 ? "0" + second.ToString() : second.ToString();
            string sMsec = msec < 10 ? "0" + msec.ToString() : msec.ToString();

            return sHour + ':' + sMinute + ':' + sSecond + ':' + sMsec;
        }
        #endregion
    }
    #region CLSDESCrypt加密类
    /// <summary>
    /// DES helpers that share one fixed IV, so text encrypted by DesEncrypt with a key decrypts
    /// with DesDecrypt and the same key.
    /// </summary>
    public class CLSDESCrypt
    {
        /// <summary>
        /// DES加密字符串
        /// </summary>
        /// <param name="strText">待加密字符串</param>
        /// <param name="strEncrKey">加密密钥，要求为8位</param>
        /// <returns>加密成功返回加密后的字符串</returns>
        public static string DesEncrypt(string strText, string strEncrKey)
        {
            byte[] byKey = null;
            byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef };

            try
            {
                // Only the key's first eight characters are used as the DES key; a shorter key
                // makes Substring throw, and the catch then returns text starting with error:
                // instead.
                byKey = System.Text.Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] inputByteArray = Encoding.UTF8.GetBytes(strText);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(byKey, IV), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock pads and writes the last block; without it, ms would lack the
                // tail of the ciphertext.
                cs.FlushFinalBlock();
                // The ciphertext is returned as Base64, so it can be stored and read back as text.
                return Convert.ToBase64String(ms.ToArray());
            }
            catch (System.Exception err)
            {
                string strErr = "error:" + err.Message + "\r";
                return strErr;
            }
        }
        /// <summary>
        /// DES解密字符串
        /// </summary>
        /// <param name="strText">待解密的字符串</param>
        /// <param name="sDecrKey">解密密钥,要求为8位,和加密密钥相同</param>
        /// <returns>解密成功返回解密后的字符串，失败时抛出CryptographicException</returns>
        public static string DesDecrypt(string strText, string sDecrKey)
        {
            byte[] byKey = null;
            byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef };
            byte[] byEnc = new byte[strText.Length];

            try
            {
                byKey = System.Text.Encoding.UTF8.GetBytes(sDecrKey.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // The input must be Base64 as DesEncrypt produces it; otherwise FromBase64String
                // throws, and the catch rethrows the error as CryptographicException with the
                // original exception inside.
                byEnc = Convert.FromBase64String(strText);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(byKey, IV), CryptoStreamMode.Write);
                cs.Write(byEnc, 0, byEnc.Length);
                cs.FlushFinalBlock();
                Encoding encoding = new UTF8Encoding();
                return encoding.GetString(ms.ToArray());
            }
            catch (System.Exception err)
            {
                string strErr = "error:" + err.Message + "\r";
                throw new CryptographicException(strErr, err);
            }
        }
    }
    #endregion
}
