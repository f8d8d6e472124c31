/*
 * Runs the scoring rule for a simulated one-team robot match. CreateGame configures the CLSGame
 * and publishes this instance. CreateEvent then resets state, deletes Result.rlt beside the
 * executable and subscribes handlers to end points, middle points, fires and the match timer; it
 * subscribes nothing unless CreateGame has set Owner, and DeleteEvent removes the handlers again.
 * Middle-point events keep a table of per-point flags whose combined state drives a timeout check
 * and the m_outTimes counter. End, fire and timer events show messages on the shared info board,
 * and the end event also stops the simulation. WriteResult, GetResults and GetResult keep scores
 * as Player elements in an XML file.
 */
namespace Rule
{
    using AntlrParse;
    using Antlr.Runtime;
    using Antlr.Runtime.Tree;
    using NSTRSS.GameLib;
    using NSTRSS.RobotGraphic;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.XPath;
    public class UserRule
    {
        private static byte[] keys = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
        private const float SHOWTIME = 1.3f;
        private const string ResultList = "如果需要重评_则删除此文件.txt";
        private const string RESULT = "Result.rlt";
        private const int MATCHTIME = 45000;
        private const int TRACKCOUNT = 6;
        /// <summary>
        /// This is a span of Owner.Time.GetTime() values. All middle-point flags must stay true for
        /// this long, counted from the first check that saw them all true, before the timeout
        /// message shows.
        /// </summary>
        private const long OUTTIME = 1000L;
        private const int SUBFOROUT = 5;
        private const int ADDFORFIREOFF = 70;
        private const int SUBFORNOBACK = 10;
        private const int ADDFORQUICKEST = 30;
        private const float DIVTIME = 0.5f;
        public CLSGame Owner = null;
        /// <summary>
        /// This is false while CreateGame configures Owner and true only once every setter there
        /// has returned, so an exception partway through leaves it false.
        /// </summary>
        public bool IsSetFinish = false;
        private long m_Result = 0L;
        public ArrayList EventList = null;
        private bool m_blnFirst = true;
        /// <summary>
        /// Keys are the hash codes of middle CLSIdentifyPoint objects. A value is true after
        /// registration or an Entering event, and false after a Leaving event.
        /// </summary>
        private Hashtable m_outState = new Hashtable();
        /// <summary>
        /// Holds the time of the first check that found all flags true, with 0 meaning none yet.
        /// Any Leaving event resets it to 0.
        /// </summary>
        private long m_TimeOut = 0L;
        /// <summary>
        /// Rises on a Leaving event only if at least one all-true check happened since the previous
        /// Leaving event. The end and fire messages show this count.
        /// </summary>
        private int m_outTimes = 0;
        /// <summary>
        /// Counts the all-true checks since the last Leaving event.
        /// </summary>
        private int m_outTimesStep = 0;
        private bool m_isFireOff = false;
        private long m_fireOffTime = 0L;
        private bool m_isBack = false;
        private const int TIMETOFIRE = 6500;
        private const int TIMETOHOME = 11000;
        private long m_backTime = 0L;
        /// <summary>
        /// Counts middle-point events. Each time it reaches the number of middle points, one
        /// timeout check runs and the count restarts from 0.
        /// </summary>
        private int m_PointChecked = 0;
        /// <summary>
        /// Cleared after the timeout message so ShowMessage stays silent until the next Leaving
        /// event or Init.
        /// </summary>
        private bool m_showDlg = true;
        /// <summary>
        /// The handlers are kept in fields so DeleteEvent can remove the same delegate instances it
        /// added.
        /// </summary>
        private IdentifyPointStateChangeHandler StartLeaved;
        private IdentifyPointStateChangeHandler StopArraved;
        private IdentifyPointStateChangeHandler PointPass;
        private FirePutOffHandler FirePutOff;
        private TimeArravedHandle TimeArraved;

        [DllImport("User32.dll", EntryPoint = "MessageBeep")]
        private static extern bool MessageBeep(uint beepType);

        /// <summary>
        /// Creates and configures the CLSGame and makes this instance the one GetInstance returns.
        /// CreateEvent reads Owner, so this must run first.
        /// </summary>
        public CLSGame CreateGame()
        {
            m_Instance = this;
            IsSetFinish = false;
            Owner = new CLSGame();
            Owner.SetTeamsCount(1, 1);
            Owner.SetMotorCount(4);
            Owner.SetAnalogSensorCount(5);
            Owner.SetDigitalSensorCount(5);
            Owner.SetWheelCount(4);
            Owner.SetZMotorRoundPerSec(4);
            Owner.SetNormalMotorRoundPerSec(50);
            Owner.SetWheelRaidus(2.25f);
            Owner.SetWheelWidth(0f);
            Owner.SetMatchTime(MATCHTIME);
            IsSetFinish = true;
            return this.Owner;
        }

        /// <summary>
        /// Walks every scene object. Each End point gets EndPoint_Arraved. Each Middle point gets
        /// MiddlePoint_Passed, is activated and gets a flag in m_outState. Each CLSFire gets
        /// fire_OnFirePutOff, and the match timer gets OnTimeArraved. Start points get no handler.
        /// </summary>
        public void CreateEvent()
        {
            try
            {
                this.Init();
                if (this.Owner != null)
                {
                    for (int i = 0; i < this.Owner.Scene.AllSceneObjects.RenderObjects.Count; i++)
                    {
                        if (this.Owner.Scene.AllSceneObjects.RenderObjects[i] is CLSIdentifyPoint)
                        {
                            if (((CLSIdentifyPoint)this.Owner.Scene.AllSceneObjects.RenderObjects[i]).PointType == IdentifyPointType.Start)
                            {
                            }
                            else if (((CLSIdentifyPoint)this.Owner.Scene.AllSceneObjects.RenderObjects[i]).PointType == IdentifyPointType.End)
                            {
                                // A new delegate is made for each End point, and StopArraved keeps
                                // the last one for DeleteEvent.
                                this.StopArraved = new IdentifyPointStateChangeHandler(this.EndPoint_Arraved);
                                ((CLSIdentifyPoint)this.Owner.Scene.AllSceneObjects.RenderObjects[i]).OnIdentifyPointStateChange += this.StopArraved;
                            }
                            else if (((CLSIdentifyPoint)this.Owner.Scene.AllSceneObjects.RenderObjects[i]).PointType == IdentifyPointType.Middle)
                            {
                                CLSIdentifyPoint p = (CLSIdentifyPoint)this.Owner.Scene.AllSceneObjects.RenderObjects[i];
                                // Middle points share one delegate instance, created on first use;
                                // fires do the same below.
                                if (this.PointPass == null)
                                {
                                    this.PointPass = new IdentifyPointStateChangeHandler(this.MiddlePoint_Passed);
                                }
                                p.OnIdentifyPointStateChange += this.PointPass;
                                p.IsActive = true;
                                // Hashtable.Add throws on a repeated hash code. The catch then
                                // reports the error, and the scene objects not yet reached stay
                                // unsubscribed.
                                this.m_outState.Add(p.GetHashCode(), true);
                            }
                            else
                            {
                            }
                        }
                        else if (this.Owner.Scene.AllSceneObjects.RenderObjects[i] is CLSFire)
                        {
                            CLSFire p = this.Owner.Scene.AllSceneObjects.RenderObjects[i] as CLSFire;
                            if (this.FirePutOff == null)
                            {
                                this.FirePutOff = new FirePutOffHandler(this.fire_OnFirePutOff);
                            }
                            p.OnFirePutOff += this.FirePutOff;
                        }
                    }
                    if (this.TimeArraved == null)
                    {
                        this.TimeArraved = new TimeArravedHandle(this.OnTimeArraved);
                    }
                    // Handlers are added here and never replaced, so calling CreateEvent a second
                    // time without DeleteEvent subscribes them twice.
                    this.Owner.Time.TimeArraved += this.TimeArraved;
                }
            }
            catch (Exception ex)
            {
                // Any failure during setup is only reported in a message box, and subscribing
                // stops at the failing object.
                MessageBox.Show(ex.Message + "\n" + ex.Source + "\n" + ex.StackTrace);
            }
        }
        /// <summary>
        /// Removes the field-held delegates from the same kinds of objects. Removing an unset
        /// (null) field from an event changes nothing.
        /// </summary>
        public void DeleteEvent()
        {
            if (this.Owner != null)
            {
                for (int i = 0; i < this.Owner.Scene.AllSceneObjects.RenderObjects.Count; i++)
                {
                    if (this.Owner.Scene.AllSceneObjects.RenderObjects[i] is CLSIdentifyPoint)
                    {
                        if (((CLSIdentifyPoint)this.Owner.Scene.AllSceneObjects.RenderObjects[i]).PointType == IdentifyPointType.Start)
                        {
                            ((CLSIdentifyPoint)this.Owner.Scene.AllSceneObjects.RenderObjects[i]).OnIdentifyPointStateChange -= this.StartLeaved;
                        }
                        else if (((CLSIdentifyPoint)this.Owner.Scene.AllSceneObjects.RenderObjects[i]).PointType == IdentifyPointType.End)
                        {
                            ((CLSIdentifyPoint)this.Owner.Scene.AllSceneObjects.RenderObjects[i]).OnIdentifyPointStateChange -= this.StopArraved;
                        }
                        else if (((CLSIdentifyPoint)this.Owner.Scene.AllSceneObjects.RenderObjects[i]).PointType == IdentifyPointType.Middle)
                        {
                            ((CLSIdentifyPoint)this.Owner.Scene.AllSceneObjects.RenderObjects[i]).OnIdentifyPointStateChange -= this.PointPass;
                        }
                        else
                        {
                        }
                    }
                    else if (this.Owner.Scene.AllSceneObjects.RenderObjects[i] is CLSFire)
                    {
                        CLSFire fire = this.Owner.Scene.AllSceneObjects.RenderObjects[i] as CLSFire;
                        fire.OnFirePutOff -= this.FirePutOff;
                    }
                }
                if (this.TimeArraved != null)
                {
                    this.Owner.Time.TimeArraved -= this.TimeArraved;
                }
            }
        }
        /// <summary>
        /// Holds the UserRule on which CreateGame ran last; it is null before any call.
        /// </summary>
        private static UserRule m_Instance;
        public static UserRule GetInstance()
        {
            return m_Instance;
        }


        /// <summary>
        /// Lexes each robot's control file with CLexer and counts tokens whose lower-cased text
        /// equals tokenToLimit, so tokenToLimit must be lower case to match anything. When the
        /// count exceeds countToLimit, it shows a warning and closes that robot's controller. For
        /// example, a limit of 3 and four matching tokens gives a warning.
        /// </summary>
        private void CheckLimit(int countToLimit, string tokenToLimit)
        {
            string code = string.Empty;
            int tokenCount = 0;
            CLSRobot robot = null;
            if (Owner != null)
            {
                for (int i = 0; i < Owner.Scene.AllSceneObjects.RenderObjects.Count; i++)
                {
                    robot = Owner.Scene.AllSceneObjects.RenderObjects[i] as CLSRobot;
                    if (robot != null && robot.ControlFile != string.Empty)
                    {
                        // The count restarts for each robot, so the limit applies to each file on
                        // its own.
                        tokenCount = 0;

                        using (StreamReader sr = new StreamReader(robot.ControlFile))
                        {
                            code = sr.ReadToEnd();
                            sr.Close();
                        }

                        // An empty file is skipped without lexing.
                        if (code == string.Empty) continue;

                        ICharStream input = new ANTLRStringStream(code);
                        CLexer lexer = new CLexer(input);
                        CommonTokenStream tokens = new CommonTokenStream(lexer);
                        IList tokenList = tokens.GetTokens();

                        foreach (CommonToken token in tokenList)
                        {
                            if (token.Text.ToLower() == tokenToLimit) tokenCount++;
                        }

                        if (tokenCount > countToLimit)
                        {
                            string tipString = "当前规则限制{0}语句数量为:{1}.\n当前程序:{2}的{3}语句数量为:{4}.请检查!!!";

                            MessageBox.Show(string.Format(tipString, tokenToLimit, countToLimit, robot.ControlFile, tokenToLimit, tokenCount),
                                                   "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            robot.Controller.Close();
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Deletes Result.rlt beside the executable and resets the counters, the flags and the flag
        /// table so that a new run starts from zero. File.Delete does nothing when the file is
        /// absent.
        /// </summary>
        private void Init()
        {
            System.IO.File.Delete(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\" + UserRule.RESULT);
            this.m_outTimes = 0;
            this.m_outTimesStep = 0;
            this.m_TimeOut = 0L;
            this.m_PointChecked = 0;
            this.m_showDlg = true;
            this.m_isFireOff = false;
            this.m_isBack = false;
            this.m_outState.Clear();
        }
        /// <summary>
        /// ANDs all flag values together, so the result is true only when every middle point's flag
        /// is true. An empty table also gives true, and {true, false} gives false.
        /// </summary>
        private bool IsOutofRange(Hashtable aryFlag)
        {
            bool flag = true;
            foreach (bool b in aryFlag.Values)
            {
                flag &= b;
            }
            return flag;
        }
        /// <summary>
        /// Runs once per round of middle-point events. While all flags are true, it counts a step
        /// and stores the time of the first such check. Once OUTTIME or more has passed since then,
        /// it shows the timeout message and silences further messages. For example, a first
        /// all-true check at 5000 and a next one at 6100 differ by 1100, which is at least 1000, so
        /// the message shows.
        /// </summary>
        private void CheckOutofRangeTimeOut()
        {
            long time = this.Owner.Time.GetTime();
            if (this.IsOutofRange(this.m_outState))
            {
                this.m_outTimesStep++;
                if (this.m_TimeOut == 0L)
                {
                    this.m_TimeOut = time;
                }
                else if (time - this.m_TimeOut >= OUTTIME)
                {
                    this.ShowMessage("脱离轨迹，不能按时返回！评测时候将被评为失败");
                    this.m_showDlg = false;
                }
            }
        }
        public void StopAndRecord()
        {
        }
        private void StopAndRecord(CLSRobot robot)
        {
            this.StopAndRecord(robot, false);
        }
        /// <summary>
        /// Stops the simulation through Owner; robot and hasOutofTrack are not read here.
        /// </summary>
        private void StopAndRecord(CLSRobot robot, bool hasOutofTrack)
        {
            this.Owner.StopSimulation();
        }
        /// <summary>
        /// Entering sets the sender's flag to true and Leaving sets it to false; other states leave
        /// it alone. A Leaving event also closes the current all-true stretch: it adds one to
        /// m_outTimes if any check saw all flags true, then clears the step count, the timeout
        /// start and the message silencing.
        /// </summary>
        private void MiddlePoint_Passed(CLSIdentifyPoint sender, object arriveObj, ActionState arriveObjState)
        {
            if (arriveObjState == ActionState.Entering)
            {
                // Setting through the indexer adds the key if it is absent, which would raise
                // m_outState.Count.
                this.m_outState[sender.GetHashCode()] = true;
            }
            else if (arriveObjState == ActionState.Leaving)
            {
                this.m_outState[sender.GetHashCode()] = false;
                if (this.m_outTimesStep > 0)
                {
                    this.m_outTimes++;
                }
                this.m_outTimesStep = 0;
                this.m_TimeOut = 0L;
                this.m_showDlg = true;
            }
            // Every event counts, whatever its state. With three middle points, the check runs on
            // events 3, 6, 9 and so on.
            this.m_PointChecked++;
            if (this.m_PointChecked == this.m_outState.Count)
            {
                this.CheckOutofRangeTimeOut();
                this.m_PointChecked = 0;
            }
        }
        /// <summary>
        /// Reacts only to ActionState.Back: it sets m_isBack, shows m_outTimes and stops the
        /// simulation. Other states are ignored.
        /// </summary>
        private void EndPoint_Arraved(CLSIdentifyPoint sender, object arriveObj, ActionState arriveObjState)
        {
            if (arriveObjState == ActionState.Back)
            {
                this.m_isBack = true;
                CLSRobot robot = arriveObj as CLSRobot;
                string tipString = "此次运行,脱轨{0}次";
                tipString = string.Format(tipString, this.m_outTimes);
                this.ShowMessage(tipString);
                this.StopAndRecord(robot);
            }
        }
        /// <summary>
        /// Records the time the fire went out and shows m_outTimes, while the simulation keeps
        /// running.
        /// </summary>
        private void fire_OnFirePutOff(CLSFire fire, CLSRobot robot)
        {
            this.m_isFireOff = true;
            this.m_fireOffTime = this.Owner.Time.GetTime();
            string tipString = "此次运行,脱轨{0}次";
            tipString = string.Format(tipString, this.m_outTimes);
            this.ShowMessage(tipString);
        }
        /// <summary>
        /// Owner.Time raises this event, and it shows the over-time message unless messages are
        /// silenced.
        /// </summary>
        private void OnTimeArraved(object sender, EventArgs e)
        {
            this.ShowMessage("已超出规定时间!");
        }
        /// <summary>
        /// Scores by whole elapsed units, where t is GetTime() divided by 1000 with integer
        /// division. A t below 10 scores 100; otherwise the score is 50 + (20 - t) * 10, clamped to
        /// the range 60 to 100. For example, GetTime() of 16999 gives t = 16 and a score of 90.
        /// </summary>
        public void WriteResult(CLSGame game, CLSRobot robot)
        {
            long t = game.Time.GetTime();
            t /= 1000L;
            float result = 0f;
            if (t < 10L)
            {
                result = 100f;
            }
            else
            {
                // The arithmetic uses longs. A t of 10 to 15 gives 100 or more and is capped
                // below; t = 19 gives 60, and t = 20 gives 50, which is raised to 60.
                result = 50L + (20L - t) * 10L;
                // Truncates to two decimals. The value is already whole here, so this leaves it
                // unchanged.
                result = (int)Math.Floor(result * 100f);
                result /= 100f;
            }
            if (result < 60f)
            {
                result = 60f;
            }
            if (result > 100f)
            {
                result = 100f;
            }
            // A whole float prints with no decimal part, such as "90", which GetResults can parse
            // as an int.
            this.WriteResult(robot.Name, result.ToString());
        }
        /// <summary>
        /// Appends to Result.rlt beside the executable without a duplicate check, so the same robot
        /// name can appear several times.
        /// </summary>
        public void WriteResult(string strRobotName, string strResult)
        {
            string sFile = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\" + UserRule.RESULT;
            this.WriteResult(sFile, strRobotName, strResult, false);
        }
        /// <summary>
        /// Creates the file when it is missing, loads it with no XmlResolver so external references
        /// are not resolved, appends a Player element with Name and Time attributes under the root
        /// Result element, and saves. With checkExists true, an existing Player of that name leaves
        /// the file unchanged. Any exception, including one from a root not named Result, is shown
        /// in a message box and not rethrown.
        /// </summary>
        public void WriteResult(string sFile, string strRobotName, string strResult, bool checkExists)
        {
            try
            {
                if (!System.IO.File.Exists(sFile))
                {
                    this.NewResultFile(sFile);
                }
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(sFile);
                if (checkExists && FindPlayer(xmlDoc, strRobotName) != null)
                {
                    return;
                }

                XmlNode xmlNode = xmlDoc.CreateNode(XmlNodeType.Element, "Player", "");
                XmlAttribute xmlAttr = xmlDoc.CreateAttribute("Name");
                xmlAttr.Value = strRobotName;
                xmlNode.Attributes.Append(xmlAttr);
                xmlAttr = xmlDoc.CreateAttribute("Time");
                xmlAttr.Value = strResult;
                xmlNode.Attributes.Append(xmlAttr);
                xmlDoc.SelectSingleNode("Result").AppendChild(xmlNode);
                xmlDoc.Save(sFile);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
            }
        }
        /// <summary>
        /// Returns every Player Time attribute as an int, in document order. An empty value becomes
        /// 0, and a non-integer value makes int.Parse throw to the caller. The root element's own
        /// Time attribute does not match this path.
        /// </summary>
        public int[] GetResults(string sFile)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(sFile);
            XmlNodeList xmlList = xmlDoc.SelectNodes("//Result/Player/@Time");
            int[] result = new int[xmlList.Count];
            for (int i = 0; i < xmlList.Count; i++)
            {
                if (xmlList[i].Value == "")
                    result[i] = 0;
                else
                    result[i] = int.Parse(xmlList[i].Value);
            }
            return result;
        }
        /// <summary>
        /// Returns the score of the first Player whose Name equals strName. It returns 0 when there
        /// is no such player, no Time attribute, or an empty one.
        /// </summary>
        public int GetResult(string sFile, string strName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(sFile);
            XmlNode xmlList = FindPlayer(xmlDoc, strName);
            if (xmlList == null) return 0;
            XmlAttribute timeAttr = xmlList.Attributes["Time"];
            if (timeAttr == null || timeAttr.Value == "") return 0;
            else
                return int.Parse(timeAttr.Value);
        }
        /// <summary>
        /// Scans the players in document order and skips those with no Name attribute. A null name
        /// matches an empty Name.
        /// </summary>
        private static XmlNode FindPlayer(XmlDocument xmlDoc, string strName)
        {
            foreach (XmlNode node in xmlDoc.SelectNodes("//Result/Player"))
            {
                XmlAttribute nameAttr = node.Attributes["Name"];
                if (nameAttr != null && nameAttr.Value == (strName ?? string.Empty)) return node;
            }
            return null;
        }
        /// <summary>
        /// Writes an empty Result root whose Time attribute holds today's date in the current
        /// culture's format, using the system default encoding. The finally block closes the writer
        /// even when writing fails.
        /// </summary>
        private void NewResultFile(string sFile)
        {
            XmlTextWriter writer = null;
            try
            {
                writer = new XmlTextWriter(sFile, Encoding.Default);
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 4;
                writer.WriteStartDocument();
                writer.WriteStartElement("Result");
                writer.WriteStartAttribute("Time", "");
                writer.WriteString(System.DateTime.Today.ToString());
                writer.WriteEndAttribute();
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            finally
            {
                if (writer != null) writer.Close();
            }
        }

        /// <summary>
        /// Formats a millisecond count as hh:mm:ss:cc, where cc is hundredths, after subtracting
        /// m_Result seconds. For example, with m_Result 0, 3723456 splits into 1 h, 2 min, 3 s and
        /// 456 ms and shows as 01:02:03:45.
        /// </summary>
        private string MSecondToTime(long msecond)
        {
            msecond -= this.m_Result * 1000L;
            long hour = Math.DivRem(msecond, 3600000L, out msecond);
            long minute = Math.DivRem(msecond, 60000L, out msecond);
            long second = Math.DivRem(msecond, 1000L, out msecond);
            // Dividing the leftover milliseconds by 10 keeps hundredths and drops the last digit.
            long milliSecond = Math.DivRem(msecond, 10L, out msecond);
            string strHour = (hour < 10L) ? ("0" + hour.ToString()) : hour.ToString();
            string strMinute = (minute < 10L) ? ("0" + minute.ToString()) : minute.ToString();
            string strSecond = (second < 10L) ? ("0" + second.ToString()) : second.ToString();
            string strMSecond = (milliSecond < 10L) ? ("0" + milliSecond.ToString()) : milliSecond.ToString();
            return strHour + ":" + strMinute + ":" + strSecond + ":" + strMSecond;
        }
        /// <summary>
        /// Stays silent while m_showDlg is false; otherwise the board fades over about one second.
        /// </summary>
        private void ShowMessage(string sMsg)
        {
            if (!m_showDlg) return;
            GameInfoBoard.ShowInfoBoard(sMsg, 1.0);
        }
    }
}
