/*
 * Translates a QuickBasic source file into C-like code and writes it to a .ic file beside the
 * source, in three stages that Parse runs in order. ReadCode lowercases each source line and
 * splits it into statements in m_Codes. CreateCodeTree walks m_Codes with the shared 1-based
 * cursor int_line and builds a "main" CLSFunction for top-level code plus one per SUB and
 * FUNCTION. Each function holds its arguments, its variables and a statement tree that
 * ConversionCode builds recursively, linking statements through m_clsPrevState. CreateCodeFromTree
 * then writes signatures, declarations and statements, recursing into nested blocks, while
 * FormatCode drops type suffixes and the names in funs.xml count as known functions. Problems are
 * appended as text to ReStr, which Parse sets to "0" when nothing was reported.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace QBTree
{
	/// <summary>
	/// 这是一个QuickBasic编译器的核心功能类。
	/// </summary>
	public class QBasic : QBTree.IComInterop
	{
		/// <summary>
		/// CodePath must contain a '.', because the .ic path is formed by dropping everything from
		/// the first '.' onwards, so "prog.bas" becomes "prog.ic".
		/// </summary>
		private string _CodePath;   //QuickBasic代码文件路径
		private string _RePath;     //生成的C代码文件路径
		/// <summary>
		/// Each reported problem is appended here as text. Parse does not clear it first, so a
		/// second Parse on the same object keeps the earlier messages unless the caller resets
		/// ReStr.
		/// </summary>
		private string _ReStr;      //对QuickBasic代码分析后的结果
		private string _Name;       //文件名称
		/// <summary>
		/// Entry 0 is the "main" function built for top-level code. Each SUB and FUNCTION follows
		/// in source order, added once its END line is reached.
		/// </summary>
		private ArrayList _Subs;     //文件中的所有函数和过程
		/// <summary>
		/// Filled only by top-level CONST lines, while top-level DIM variables go to main's Various
		/// instead. These are written at file scope before the first function.
		/// </summary>
		private ArrayList _GloblVars; //文件中的所有全局变量
		private ArrayList _AOTs;      //文件中用户定义类型数组
		private object _Owner;
		/// <summary>
		/// Receives each SUB and FUNCTION as its header line is read, before its body is parsed.
		/// </summary>
		private ArrayList m_clsOwnerFun = new ArrayList();  //语句的所属函数对象
		/// <summary>
		/// Holds one lowercased, trimmed statement per entry after SetCodeToVar's splitting.
		/// CreateCodeTree and ConversionCode read the current one as m_Codes[int_line-1].
		/// </summary>
		private ArrayList m_Codes;      //文件所有代码的集合
		/// <summary>
		/// Shared across recursive ConversionCode calls: each branch links the statement it builds
		/// after this one through PrevStatement and NextStatement, then stores itself here. The IF,
		/// DO WHILE and WHILE branches set it to null while reading their bodies, so the first
		/// inner statement has no predecessor.
		/// </summary>
		private CLSStatement m_clsPrevState = null;//解析代码中上一条语句的对象
		/// <summary>
		/// Holds the result of the latest ConversionCode call, read by CreateCodeTree and the block
		/// branches right after each call.
		/// </summary>
		private CLSStatement m_clsNowState = null; //解析代码中当前语句的对象
		/// <summary>
		/// Assigned only in the IF branch of ConversionCode, before each nested call. The FUNCTION
		/// body loop in CreateCodeTree uses it as the predecessor of each body statement.
		/// </summary>
		private CLSStatement m_clsTempState = null;//解析代码中暂存语句的对象
		/// <summary>
		/// The function whose body is being read. The PRINT and DIM branches of ConversionCode
		/// resolve and add variables against it, so it must be set before body statements are
		/// converted.
		/// </summary>
		private CLSFunction m_Fun = null;    //解析代码中当前的函数或过程对象
		/// <summary>
		/// Queried for "/function/fun" nodes whose name attribute lists further callable names. It
		/// is loaded by CreateCodeTree, so it must exist before IsFunction or CheckExpVar runs.
		/// </summary>
		private XmlDocument m_Funs;   //funs.xml文件的文档对象
		/// <summary>
		/// 1-based cursor into m_Codes shared by CreateCodeTree and ConversionCode. Whichever code
		/// consumes a statement or a block end line advances it.
		/// </summary>
		private int int_line;      //解析代码行号
		/// <summary>
		/// Toggled by each double quote in SetCodeToVar and FormatCode and kept between calls, so
		/// it is false at the start of a line only when all quotes read before it were paired.
		/// </summary>
		private bool IsString = false;//该字符是否处于字符串中
		private bool UnMain = true;   //该代码是否属于主体部分
		/// <summary>
		/// GetSite tests these in this order and returns the first one found anywhere in the text,
		/// so "a &lt;= b" yields "&lt;=" and "x = y" yields "=". CheckExpVar treats only the "="
		/// result as an assignment.
		/// </summary>
		private string[] m_DefKey = new string[]{"<=",">=","="};  //通用带述符数组
		/// <summary>
		/// Trimmed from variable names in GetDefVars, in the PRINT branch and in IsFunction. Unlike
		/// IsTypeKey, this set has no 'd'.
		/// </summary>
		private char[] m_TypeKeys = new char[]{'#','!','$','%','&'};  //变量名的类型结束符数组
		#region 属性定义
		/// <summary>
		/// QuickBasic代码文件路径
		/// </summary>
		public string CodePath
		{
			get
			{
				return _CodePath;
			}
			set
			{
				_CodePath = value;
			}
		}
		/// <summary>
		/// 生成的C代码文件路径
		/// </summary>
		public string RePath
		{
			get
			{
				return _RePath;
			}
			set
			{
				_RePath = value;
			}
		}

		/// <summary>
		/// 对QuickBasic代码分析后的结果
		/// </summary>
		public string ReStr
		{
			get
			{
				return _ReStr;
			}
			set
			{
				_ReStr = value;
			}
		}
		/// <summary>
		/// 文件名称
		/// </summary>
		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				_Name = value;
			}
		}
		/// <summary>
		/// 文件中的所有函数和过程
		/// </summary>
		public ArrayList Subs
		{
			get
			{
				return _Subs;
			}
			set
			{
				_Subs = value;
			}
		}
		/// <summary>
		/// 文件中的所有全局变量
		/// </summary>
		public ArrayList GloblVars
		{
			get
			{
				return _GloblVars;
			}
			set
			{
				_GloblVars = value;
			}
		}
		/// <summary>
		/// 文件中用户定义类型数组
		/// </summary>
		public ArrayList AOTs
		{
			get
			{
				return _AOTs;
			}
			set
			{
				_AOTs = value;
			}
		}
		/// <summary>
		/// 用于指向其他对象
		/// </summary>
		public object Owner
		{
			get
			{
				return _Owner;
			}
			set
			{
				_Owner = value;
			}
		}
		#endregion

		#region 构造函数
		public QBasic()
		{
		}
		/// <summary>
		/// Parse reads CodePath, so with the parameterless constructor the property must be set
		/// before calling it.
		/// </summary>
		public QBasic(string CodePath)   //构造函数
		{
			_CodePath = CodePath;
		}
		#endregion

		#region 解析相关
		/// <summary>
		/// 读取QuickBasic代码
		/// </summary>
		private void ReadCode()
		{
			try         //用于防止文件读取错误
			{
				// The list is reused across runs, and emptying it keeps a second Parse from
				// appending to the first run's statements.
				if (m_Codes == null)
				{
					m_Codes = new ArrayList();
				} 
				else
				{
					m_Codes.Clear();
				}
				// The file is opened read-only. A missing file raises FileNotFoundException, which
				// is an IOException and so is caught below.
				FileStream fsRead = new FileStream(_CodePath,FileMode.Open,FileAccess.Read);
				StreamReader sr = new StreamReader(fsRead);
				string tmpStr = sr.ReadLine();
				while(tmpStr != null )
				{
					// Lowercasing happens before any quote is seen, so keywords match the
					// lowercase literals the parser compares against, and text inside string
					// literals is lowercased too.
					tmpStr = tmpStr.ToLower().Trim();
					// Blank lines and any line starting with "declare" are dropped. Any other line
					// may become several entries in m_Codes.
					if(tmpStr != ""  && !tmpStr.StartsWith("declare"))
					{
						SetCodeToVar(tmpStr.Trim());
					}
					tmpStr = sr.ReadLine();
					if(tmpStr != null && tmpStr != "")
					{
						tmpStr = tmpStr.ToLower().Trim();
					}
				}
				sr.Close();
				fsRead.Close();
			}
			catch(IOException e)
			{
				// Only IOException is caught, and it is rethrown as a plain IOException carrying
				// the message alone, so the specific exception type and the original stack trace
				// do not reach the caller.
				throw new IOException(e.Message);
			}
		}
		/// <summary>
		/// 将解析QuickBasic生成树形数据结构
		/// </summary>
		private void CreateCodeTree()
		{
			char tmpChar=(char)32;//用于临时存放getChr函数返回的字符。
			int_line = 1;//m_Codes集合的索引
			int tmpindex = 0;//用于getChr函数的参数int_ChrIndex
			string tmpCode = "";//用于保存m_Codes集合的某一项语句。
			string tmpWord="";  //用于保存当前语句的关词
			string basePath=AppDomain.CurrentDomain.BaseDirectory; //获得当前目录

			#region 装入帮助文件funs.xml
			// funs.xml is read from the application's base directory, not the source's folder. A
			// missing file throws before any statement is parsed.
			m_Funs = LoadXml(basePath + @"\funs.xml");//加载帮助文件funs.xml
			#endregion
			#region 将m_Codes中的主体语句全部分解生成语句树
			// main is created first and stays entry 0 of _Subs. It never gets a RetVal, so it is
			// written as "void main()". Both lists are rebuilt on each run.
			CLSFunction objMain = new CLSFunction();
			m_Fun = objMain;
			objMain.funName = "main";
			_Subs = new ArrayList();
			_GloblVars = new ArrayList();
			_Subs.Add(objMain);
			// The branches below advance int_line, directly or inside ConversionCode, and the loop
			// ends once it passes the last entry.
			while(int_line  <= m_Codes.Count)  //遍历m_Codes中的所有语句
			{
				tmpCode = m_Codes[int_line-1].ToString();
				// GetstrWord leaves tmpindex just after the first word, and the SUB and FUNCTION
				// branches continue from there: for "sub show(a%)" it returns "sub" with tmpindex
				// at 3.
				tmpWord = GetstrWord(tmpCode,ref tmpindex);  //取出语句中的第一个关词
				if(tmpWord == "sub")  //如果是过程
				{
					string funArgStr = "";//过程中的参数集合项
					ArrayList argsarr=new ArrayList();
					CLSFunction objSub = new CLSFunction();
					m_Fun = objSub;
					// Skips the one character after "sub", expected to be a single space. The name
					// is then read from index 4, giving "show" and leaving tmpindex on the "(".
					Getchc(ref tmpindex,m_Codes[int_line-1].ToString());
					objSub.funName = GetstrWord(m_Codes[int_line-1].ToString(),ref tmpindex);
					objSub.RetVal = null;  //设置过程的返回值，过程都无
					m_clsOwnerFun.Add(objSub);
					// The "(" must follow the name directly: this call consumes it and the next
					// reads the first argument character. "sub show(a%)" gives funArgStr "a%", and
					// "sub show()" and "sub show" give "".
					Getchc(ref tmpindex,m_Codes[int_line-1].ToString());
					tmpChar = Getchc(ref tmpindex,(string)m_Codes[int_line-1]);//取得这条语句的“(”
					// Collects characters until ")" or until Getchc returns '\0' at the end of the
					// line.
					while(tmpChar!=')' && tmpChar!='\0')
					{
						funArgStr += tmpChar;
						tmpChar = Getchc(ref tmpindex,(string)m_Codes[int_line-1]);//取得这条语句的“)”
					}
					if(funArgStr != "")
					{
						funArgStr = funArgStr.Trim();
						string[] tmpArrayStr;
						// Each comma-separated argument is split again on spaces, and every token
						// is passed to GetDefVars as "dim token". So "x%, y$" yields an Integer x
						// and a String y, while a bare token such as "x" yields a variable with no
						// type set.
						tmpArrayStr = funArgStr.Split(',');
						for(int M=0;M<=tmpArrayStr.Length-1;M++)
						{
							string[] tmpstrs;
							tmpstrs = tmpArrayStr[M].Trim().Split(' ');
							for(int N=0;N<tmpstrs.Length;N++)
							{
								argsarr = GetDefVars("dim " + tmpstrs[N].Trim());
								if(argsarr.Count != 0)
								{
									objSub.Args.AddRange(argsarr);		
								}
							}
						}
					}
					// The body starts at the entry after the header. tmpindex is reset because
					// each body line is read from its start.
					int_line ++;
					tmpindex = 0;
					// The body ends only at an entry exactly equal to "end sub". Without one, the
					// index runs past m_Codes and ArgumentOutOfRangeException is thrown.
					while (m_Codes[int_line - 1].ToString() != "end sub")
					{
						tmpindex = 0;
						tmpWord = GetstrWord(m_Codes[int_line-1].ToString(),ref tmpindex);//取出第一个词
						// DIM lines at body level become locals of this SUB. DIM lines nested in
						// blocks reach ConversionCode instead, which adds them to m_Fun, also this
						// SUB.
						if(tmpWord == "dim")//如果词为dim
						{
							ArrayList tmparraylist = GetDefVars(m_Codes[int_line-1].ToString());
							if(tmparraylist.Count!=0)
								objSub.Various.AddRange(tmparraylist);
							int_line ++;
							tmpindex = 0;
						}
						else if(tmpWord == "const")
						{
							//先在设置变量集合对象（dim）中添加字符变量数据
							string tmpcode = m_Codes[int_line - 1].ToString().Remove(0,"const".Length).Trim();
							// Each comma-separated "name=value" pair becomes one initialized
							// local. "const max=10" gives an Integer max with Value "10", and
							// const msg="hi" gives a String with Value hi, the quotes removed by
							// Substring and TrimEnd.
							string[] tmpstrarr = tmpcode.Split(',');
							foreach(string tmpstr1 in tmpstrarr)
							{
								string[] tmpstr2 = tmpstr1.Split('=');
								CLSVariable tmpvarer = new CLSVariable();
								tmpvarer.Name= tmpstr2[0];
								tmpvarer.Type = CheckVarType(tmpstr2[1].Trim());
								if(tmpvarer.Type == EnumDataType.String)
									tmpvarer.Value = tmpstr2[1].Trim().Substring(1,tmpstr2[1].Trim().Length-1).TrimEnd('"');
								else
									tmpvarer.Value = tmpstr2[1].Trim();
								objSub.Various.Add(tmpvarer);
							}
							int_line ++;
						}
						else
						{
							// ConversionCode moves m_clsPrevState, so the predecessor is captured
							// first. The call itself advances int_line past the statement and any
							// block it opens.
							CLSStatement tmpstate = m_clsPrevState;
							m_clsNowState = ConversionCode(m_Codes[int_line - 1].ToString(),objSub);
							if(m_clsNowState != null)
							{
								m_clsNowState.PrevStatement = tmpstate;
								objSub.Statements.Add(m_clsNowState);
								if(m_clsNowState.PrevStatement!=null)
									m_clsNowState.PrevStatement.NextStatement = m_clsNowState;
							}
						}
					}
					// Resetting m_clsPrevState keeps the first statement of the next unit from
					// being linked after this SUB's last one.
					Subs.Add(objSub);
					m_clsPrevState = null;
					int_line ++;
					tmpindex = 0;
				}
				else if(tmpWord == "function")  //如果是函数
				{
					string funArgStr = "";
					CLSFunction objFun = new CLSFunction(); 
					m_Fun = objFun;
					// Skips the space after "function" so the name can be read.
					Getchc(ref tmpindex,m_Codes[int_line-1].ToString());
					objFun.funName = GetstrWord(m_Codes[int_line-1].ToString(),ref tmpindex);//取得函数名称
					m_clsOwnerFun.Add(objFun);
					// The character after the name is the return type suffix: "function
					// total%(n%)" gives '%' and an Integer return value. The "(" follows it and is
					// consumed by the next Getchc. Without a suffix the "(" is left for that call.
					tmpChar = Getchc(ref tmpindex,m_Codes[int_line-1].ToString());//取得函数的返回值类型_一
					if(tmpChar == '(')
						tmpindex --;
					// A '(' also passes this test, so a FUNCTION without a suffix still gets a
					// RetVal named after it. No case below matches '(', so its Type is not set
					// here.
					if(tmpChar != (char)0)
					{
						if(objFun.RetVal == null)
							objFun.RetVal = new CLSVariable();//设置函数返回值对象
						switch(tmpChar)
						{
							case '%':
								objFun.RetVal.Type =EnumDataType.Integer;
								break;
							case '!':
								objFun.RetVal.Type =EnumDataType.Float;
								break;
							case '&':
								objFun.RetVal.Type =EnumDataType.Long;
								break;
							case '$':
								objFun.RetVal.Type = EnumDataType.String;
								break;
							case 'd':
								objFun.RetVal.Type = EnumDataType.Float;
								break;
						}
						objFun.RetVal.Name =objFun.funName;
					}
					// The return value is also a local variable. For "function total%(n%)",
					// WriteVarious declares "int total;", CheckExpVar finds total as an assignment
					// target, and CreateCodeFromTree ends the body with "return total;".
					objFun.Various.Add(objFun.RetVal);
					Getchc(ref tmpindex,m_Codes[int_line-1].ToString());
					tmpChar = Getchc(ref tmpindex,(string)m_Codes[int_line-1]);//取得这条语句的“(”
					while(tmpChar!=')' && tmpChar!='\0')
					{
						funArgStr += tmpChar;
						tmpChar = Getchc(ref tmpindex,(string)m_Codes[int_line-1]);//取得这条语句的“)”
					}
					if(funArgStr != "")
					{
						funArgStr = funArgStr.Trim();
						ArrayList argsarr=new ArrayList();
						string[] tmpArrayStr;
						tmpArrayStr = funArgStr.Split(',');
						for(int M=0;M<=tmpArrayStr.Length-1;M++)
						{
							string[] tmpstrs;
							tmpstrs = tmpArrayStr[M].Trim().Split(' ');
							for(int N=0;N<tmpstrs.Length;N++)
							{
								argsarr = GetDefVars("dim " + tmpstrs[N].Trim());
								if(argsarr.Count != 0)
								{
									objFun.Args.AddRange(argsarr);		
								}
							}
						}
					}
					int_line ++;
					tmpindex = 0;
					// Same body loop as for SUB, ending at an entry exactly equal to "end
					// function".
					while (m_Codes[int_line - 1].ToString() != "end function")
					{
						tmpindex = 0;
						tmpWord = GetstrWord(m_Codes[int_line-1].ToString(),ref tmpindex);//取出第一个词
						if(tmpWord == "dim")//如果词为dim
						{
							ArrayList tmparraylist = GetDefVars(m_Codes[int_line-1].ToString());
							if(tmparraylist.Count!=0)
								objFun.Various.AddRange(tmparraylist);
							int_line ++;
							tmpindex = 0;
						}
						else if(tmpWord == "const")
						{
							//先在设置变量集合对象（dim）中添加字符变量数据
							string tmpcode = m_Codes[int_line - 1].ToString().Remove(0,"const".Length).Trim();
							string[] tmpstrarr = tmpcode.Split(',');
							foreach(string tmpstr1 in tmpstrarr)
							{
								string[] tmpstr2 = tmpstr1.Split('=');
								CLSVariable tmpvarer = new CLSVariable();
								tmpvarer.Name= tmpstr2[0];
								tmpvarer.Type = CheckVarType(tmpstr2[1].Trim());
								if(tmpvarer.Type == EnumDataType.String)
									tmpvarer.Value = tmpstr2[1].Trim().Substring(1,tmpstr2[1].Trim().Length-1).TrimEnd('"');
								else
									tmpvarer.Value = tmpstr2[1].Trim();
								objFun.Various.Add(tmpvarer);
							}
							int_line ++;
						}
						else
						{
							m_clsNowState = ConversionCode(m_Codes[int_line - 1].ToString(),objFun);
							if(m_clsNowState != null)
							{
								// Unlike the SUB loop, the predecessor here is m_clsTempState,
								// which only the IF branch of ConversionCode assigns.
								m_clsNowState.PrevStatement = m_clsTempState;
								objFun.Statements.Add(m_clsNowState);
								if(m_clsNowState.PrevStatement!=null)
									m_clsNowState.PrevStatement.NextStatement = m_clsNowState;
							}
						}
					}
					tmpindex = 0;
					int_line ++;
					// Added only after its body, so while the body is read, IsFunction does not
					// find this name in Subs.
					Subs.Add(objFun);
					m_clsPrevState = null;
				}
				else if(tmpWord == "dim")//如果词为dim
				{
					ArrayList tmparraylist = GetDefVars(m_Codes[int_line-1].ToString());
					// Top-level variables belong to main rather than to GloblVars, so they are
					// declared inside main().
					if(tmparraylist.Count!=0 && objMain!=null)
						objMain.Various.AddRange(tmparraylist);
					int_line ++;
					tmpindex = 0;
				}
				else if(tmpWord == "const")
				{
					//先在设置变量集合对象（dim）中添加字符变量数据
					string tmpcode = m_Codes[int_line - 1].ToString().Remove(0,"const".Length).Trim();
					// Top-level constants go to GloblVars and are declared once at file scope,
					// ahead of all functions. The pair parsing matches the SUB branch.
					string[] tmpstrarr = tmpcode.Split(',');
					foreach(string tmpstr1 in tmpstrarr)
					{
						string[] tmpstr2 = tmpstr1.Split('=');
						CLSVariable tmpvarer = new CLSVariable();
						tmpvarer.Name= tmpstr2[0];
						tmpvarer.Type = CheckVarType(tmpstr2[1].Trim());
						if(tmpvarer.Type == EnumDataType.String)
							tmpvarer.Value = tmpstr2[1].Trim().Substring(1,tmpstr2[1].Trim().Length-1).TrimEnd('"');
						else
							tmpvarer.Value = tmpstr2[1].Trim();
						GloblVars.Add(tmpvarer);
					}
					int_line ++;
					tmpindex = 0;
				}
				else
				{
					// Any other top-level entry becomes a statement of main. m_Fun is reset to
					// main because SUB and FUNCTION parsing left it pointing at their own object.
					if(UnMain)
					{
						m_Fun = objMain;
						CLSStatement prestate = m_clsPrevState;
						m_clsNowState = ConversionCode(m_Codes[int_line - 1].ToString(),objMain);
						if(m_clsNowState != null)
						{
							if(prestate!=null)
								m_clsNowState.PrevStatement = prestate;
							objMain.Statements.Add(m_clsNowState);
							if(m_clsNowState.PrevStatement!=null)
								m_clsNowState.PrevStatement.NextStatement = m_clsNowState;
						}
					}
					// After a comment line ConversionCode returns null, so the next top-level
					// statement starts with no predecessor.
					m_clsPrevState = m_clsNowState;
					tmpindex = 0;
				}
			}
			#endregion
		}
		/// <summary>
		/// 分解一条QuickBasic的语句生成语句树
		/// </summary>
		/// <param name="code">QuickBasic的语句</param>
		/// <param name="parent">调用语句的父对象</param>
		/// <returns></returns>
		private CLSStatement ConversionCode(string code,object parent)
		{
			// Parses one statement and advances int_line past everything it consumed, including
			// block end lines. Several branches take the statement's Code from m_Codes[int_line-1]
			// rather than code, and so does the Expression of a call whose name is followed by "(".
			// Comments and DIM lines return null because they produce no statement.
			int index = 0;
			string word = "";
			CLSIFState objIFState;
			CLSForState objForState;
			CLSWhileState objDoState;
			CLSWhileState objWhileState;
			CLSStatement objPrintState;
			CLSStatement objCallState;
			CLSStatement objFunState;
			CLSStatement tmpNomalState;
			// Only the first character is tested here. The index is reset afterwards so the
			// keyword is read from the start.
			if(Getchc(ref index,code)=='\'')//判断是否为注释语句
			{
				int_line++;
				index = 0;
				return null;
			}
			else
			{
				index = 0;
				// GetstrWord returns null when the statement does not start with a letter, digit
				// or underscore, and Trim then throws NullReferenceException.
				word = GetstrWord(code,ref index).Trim();
			}
			string strExp;
			if(word == "if")  //判断是否为if语句
			{
				objIFState = new CLSIFState();
				objIFState.KeyWord = word;
				objIFState.Code = code;
				objIFState.LineNo = int_line;
				objIFState.ID = int_line-1;
				objIFState.Owner = parent;
				#region 设置语句表达式对象
				if(m_clsPrevState!=null)
					objIFState.PrevStatement = m_clsPrevState;
				// The condition is the text between "if" and the first "then". "if a=1 and b<>2
				// then" gives "a=1 and b<>2", which GetExpStr and the two replacements turn into
				// "a==1 && b!=2", stored as "if(a==1 && b!=2)".
				strExp = code.Trim().Substring(2,code.IndexOf("then")-2);
				strExp = GetExpStr(strExp).Trim();
				// The \b word boundaries keep "and" and "or" inside longer names, such as "order",
				// from being replaced.
				strExp = Regex.Replace(strExp,@"\band\b","&&");
				strExp = Regex.Replace(strExp,@"\bor\b","||");
				objIFState.Expression = "if(" + strExp + ")";
				#endregion

				#region 设置子语句对象
				// Cleared so the first statement of the true branch has no predecessor. The IF's
				// own predecessor is restored after the branches are read.
				m_clsPrevState = null;
				//记录当前语句的下一条语句地址。
				if(code.Trim().EndsWith("then"))
				{
					// Block form: statements are read until an entry equal to "end if" or starting
					// with "elseif" or "else". Each nested call advances int_line past what it
					// consumed.
					int_line ++;
					index = 0;
					while(m_Codes[int_line - 1].ToString()!="end if" 
						&& !((string)m_Codes[int_line - 1]).StartsWith("elseif") 
						&& !((string)m_Codes[int_line - 1]).StartsWith("else"))
					{
						m_clsTempState = m_clsPrevState;
						m_clsNowState = ConversionCode(m_Codes[int_line - 1].ToString(),objIFState.TureParts);
						if(m_clsNowState != null)
						{
							// Chains the previous true-branch statement to the new one through
							// NextStatement.
							if(objIFState.TureParts.Count!=0)
							{
								(((CLSStatement)objIFState.TureParts[objIFState.TureParts.Count-1])).NextStatement = m_clsNowState;
							}
							objIFState.TureParts.Add(m_clsNowState);
							m_clsPrevState = m_clsNowState;
						}
					}
				}
				else
				{
					// In the one-line form, the text after "then" is parsed as the single
					// true-branch statement. That call steps past the IF line, so int_line is
					// stepped back to keep the increment below from skipping the next line.
					code = code.Substring(code.IndexOf("then")+4).Trim();
					m_clsTempState = m_clsPrevState;
					m_clsNowState = ConversionCode(code,objIFState.TureParts);
					int_line --;
					if(m_clsNowState != null)
					{
						if(objIFState.TureParts.Count!=0)
						{
							(((CLSStatement)objIFState.TureParts[objIFState.TureParts.Count-1])).NextStatement = m_clsNowState;
						}
						objIFState.TureParts.Add(m_clsNowState);
						m_clsPrevState = m_clsNowState;
					}
				}
				// Restores m_clsPrevState to the statement before this IF, captured when the IF
				// was created.
				m_clsPrevState = objIFState.PrevStatement;
				if(objIFState.TureParts.Count!=0)
				{
					(((CLSStatement)objIFState.TureParts[objIFState.TureParts.Count-1])).NextStatement = m_clsNowState;
				}
				index = 0;
				// int_line is now on the entry that ended the true branch: "else...", "elseif..."
				// or "end if". In the one-line form it is back on the IF entry, whose word "if"
				// matches neither case below.
				word = GetstrWord(m_Codes[int_line-1].ToString(),ref index);
				if(word == "else")
				{
					// "else" alone on its entry opens a block else part, read up to "end if".
					// int_line then rests on "end if", which the increment at the end of this
					// branch steps past.
					if(((string)m_Codes[int_line - 1]).EndsWith("else"))
					{
						int_line ++;
						index = 0;
						while(m_Codes[int_line - 1].ToString()!="end if")
						{
							m_clsTempState = m_clsPrevState;
							m_clsNowState = ConversionCode(m_Codes[int_line - 1].ToString(),objIFState.ElseParts);
							if(m_clsNowState != null)
							{
								if(objIFState.TureParts.Count!=0)
								{
									(((CLSStatement)objIFState.TureParts[objIFState.TureParts.Count-1])).NextStatement = m_clsNowState;
								}
								objIFState.ElseParts.Add(m_clsNowState);
								m_clsPrevState = m_clsNowState;
							}
						}
					}
					else
					{
						// With "else x = 1" on one entry, the statement after "else" is the whole
						// else part. The nested call moves int_line onto the following "end if",
						// and the final increment steps past it.
						code = ((string)m_Codes[int_line - 1]).Replace("else","").Trim();
						m_clsTempState = m_clsPrevState;
						m_clsNowState = ConversionCode(code,objIFState.ElseParts);
						if(m_clsNowState != null)
						{
							if(objIFState.TureParts.Count!=0)
							{
								(((CLSStatement)objIFState.TureParts[objIFState.TureParts.Count-1])).NextStatement = m_clsNowState;
							}
							objIFState.ElseParts.Add(m_clsNowState);
							m_clsPrevState = m_clsNowState;
						}
					}
				}
				//如果下一条语句是elseif则将elseif换成if来分析
				else if(word == "elseif")
				{
					// ELSEIF is rewritten to IF and parsed as a nested IF inside ElseParts, so "if
					// a then / x / elseif b then / y / end if" puts the second test in the else
					// part. The nested IF steps past the shared "end if", and int_line is stepped
					// back onto it so the increment below does not skip the next entry.
					code = ((string)m_Codes[int_line - 1]).Replace("elseif","if");
					m_clsTempState = m_clsPrevState;
					m_clsNowState = ConversionCode(code,objIFState.ElseParts);
					objIFState.ElseParts.Add(m_clsNowState);
					m_clsPrevState = m_clsNowState;
					int_line --;
				}
				#endregion
				#region 设置前后语句
				if(objIFState.PrevStatement!=null)
				{
					objIFState.PrevStatement.NextStatement = objIFState;
				}
				#endregion

				// The IF becomes the predecessor of the next statement at this level. The
				// increment moves past "end if" or, in the one-line form, past the IF entry
				// itself.
				objIFState.Owner = parent;
				m_clsPrevState = objIFState;
				int_line ++;
				return objIFState;
			}
			else if(word == "for")
			{
				objForState = new CLSForState();
				objForState.KeyWord = word;
				objForState.Code = code;
				objForState.LineNo = int_line;
				objForState.ID = int_line-1;
				#region 设置前后语句
				objForState.PrevStatement = m_clsPrevState;
				#endregion
				objForState.Owner = parent;
				//-------------------------------------------
				string startExp,endExp;
				string tmpRt;//临时存放返回值
				bool IsReverse=false;//是否是分步是负数的for循环。
			    // "for i = 10 to 1 step -2" gives start "i = 10", loop variable "i", end "1" and
			    // Step -2. A negative step flips the test and the update, giving "for(i =
			    // 10;i>=1;i-=2)". Only the first "to" and "step" in the line are used.
			    startExp = code.Substring(3,code.IndexOf("to")-3).Trim();
				endExp = null;
				tmpRt = startExp.Split('=')[0].Trim();
				if(code.IndexOf("step")!=-1)
				{
					endExp= code.Substring(code.IndexOf("to")+2,code.IndexOf("step")-(code.IndexOf("to") +2)).Trim();
					// The step must be an integer literal, and int.Parse throws FormatException
					// for "step 0.5" or a variable. Without STEP, Step is not assigned here.
					objForState.Step = int.Parse(code.Substring(code.IndexOf("step")+4,code.Length - code.IndexOf("step")-4).Trim());
					if(objForState.Step<0)
						IsReverse = true;
				}
				else
				{
					endExp= code.Substring(code.IndexOf("to")+2,
						code.Length - (code.IndexOf("to") +2)).Trim();
				}
				#region 设置循环判断表达式
				if(IsReverse)
					objForState.Expression = "for(" + startExp + ";" + tmpRt + ">=" + endExp + ";" + tmpRt + "-=" + Math.Abs(objForState.Step) + ")";
				else
					objForState.Expression = "for(" + startExp + ";" + tmpRt + "<=" + endExp + ";" + tmpRt + "+=" + Math.Abs(objForState.Step) + ")";
				#endregion
			
				m_clsPrevState = m_clsNowState;
				int_line ++;
				// Body entries are read until one starts with "next", whatever follows it. Each
				// nested call advances int_line, and the increment below steps past the NEXT
				// entry.
				while(!((string)m_Codes[int_line-1]).StartsWith("next"))
				{
					m_clsNowState = ConversionCode(m_Codes[int_line-1].ToString(),objForState);
					if(m_clsNowState != null)
						objForState.forPart.Add(m_clsNowState);
				}
				objForState.Owner = parent;
				if(objForState.PrevStatement!=null)
				{
					objForState.PrevStatement.NextStatement = objForState;
				}
				m_clsPrevState = objForState;
				int_line=int_line + 1;
				return objForState;
			}
			else if(word == "do")
			{
				// index starts just after "do", where GetstrWord left it, and this loop reads past
				// the spaces that follow.
				do
				{}while(Getchc(ref index,code) ==' ');
				index --;//因为index在while里自动++了
				string tmp = GetWord(code,index).Trim();
				// "do while x < 5" is stored with "do " removed and becomes "while(x < 5)". Its
				// body is read up to an entry exactly equal to "loop".
				if(tmp=="while")//如果是do while...loop形式的循环语句
				{
					code = code.Remove(0,index);
					objDoState = new CLSWhileState();
					objDoState.KeyWord = word;
					objDoState.Code = code;
					objDoState.LineNo = int_line;
					objDoState.ID = int_line-1;
					#region 设置前后语句
					if(m_clsPrevState!=null)
						objDoState.PrevStatement = m_clsPrevState;
					#endregion
					#region 设置循环判断条件表达式
					strExp = code.Trim().Substring(5,code.Trim().Length-5);
					strExp = GetExpStr(strExp).Trim();
					strExp = Regex.Replace(strExp,@"\band\b","&&");
					strExp = Regex.Replace(strExp,@"\bor\b","||");
					objDoState.Expression = "while(" + strExp + ")";
					#endregion


					m_clsPrevState = null;
					int_line ++;
					while(m_Codes[int_line-1].ToString()!="loop")
					{
						m_clsNowState = ConversionCode(m_Codes[int_line-1].ToString(),objDoState);
						if(m_clsNowState != null)
							objDoState.whileParts.Add(m_clsNowState);
					}
					objDoState.Owner = parent;
					//设置后语句对象
					if(objDoState.PrevStatement!=null)
					{
						objDoState.PrevStatement.NextStatement = objDoState;
					}
					m_clsPrevState = objDoState;
					int_line =int_line + 1;
					return objDoState;
				}
				else
				{
					// Any other DO form, such as "do" alone or "do until", only steps past the DO
					// entry and falls through to return null, so the caller reads the following
					// entries as ordinary statements.
					int_line ++;
				}
			}
			else if(word == "while")    //判断是否为while循环语句
			{
				objWhileState = new CLSWhileState();
				objWhileState.KeyWord = word;
				objWhileState.Code = code;
				objWhileState.LineNo = int_line;
				objWhileState.ID = int_line-1;
				#region 设置前后语句
				if(m_clsPrevState!=null)
					objWhileState.PrevStatement = m_clsPrevState;
				#endregion
				#region 设置循环判断条件表达式
				// Same condition handling as DO WHILE: "while a<>0" becomes "while(a!=0)", and the
				// body runs up to an entry exactly equal to "wend".
				strExp = code.Trim().Substring(5,code.Trim().Length-5);
				strExp = GetExpStr(strExp).Trim();
				strExp = Regex.Replace(strExp,@"\band\b","&&");
				strExp = Regex.Replace(strExp,@"\bor\b","||");
				objWhileState.Expression = "while(" + strExp + ")";
				#endregion

				m_clsPrevState = null;
				int_line ++;
				while(m_Codes[int_line-1].ToString()!="wend")
				{
					m_clsNowState = ConversionCode(m_Codes[int_line-1].ToString(),objWhileState);
					if(m_clsNowState != null)
						objWhileState.whileParts.Add(m_clsNowState);
				}
				objWhileState.Owner = parent;
				if(objWhileState.PrevStatement!=null)
				{
					objWhileState.PrevStatement.NextStatement = objWhileState;
				}
				m_clsPrevState = objWhileState;
				int_line ++;
				return objWhileState;
			}
			else if(word == "print")    //判断是否为print语句
			{
				objPrintState = new CLSStatement();
				// CheckExpVar later looks this name up in Subs and then in funs.xml, so every
				// PRINT is reported as a missing function unless funs.xml lists printf.
				objPrintState.FunctionName = "printf";
				objPrintState.Code = m_Codes[int_line - 1].ToString();
				objPrintState.LineNo = int_line;
				objPrintState.ID = int_line-1;
				// A quoted argument passes through as printf("..."). Otherwise the argument must
				// be a single variable, looked up without its type suffix in the arguments and then
				// the locals of m_Fun, the function whose body is being read. Its type picks the
				// format: an Integer n gives printf("%d",n). An unknown name adds a message to ReStr.
				if(code.Replace("print","").Trim().StartsWith("\""))
					objPrintState.Expression = code.Replace("print","printf(").Trim() + ")";
				else
				{
					// The argument text keeps its suffix, as in printf("%d",n%). FormatCode
					// removes the suffix when the line is written.
					string tmpVarStr = code.Replace("print","").Trim();
					string tmpVarName = tmpVarStr.TrimEnd(m_TypeKeys);
					CLSVariable tmpvar = null;
					// Stays empty for an unknown name, so the .ic can still be written.
					objPrintState.Expression = "";
					//查找参数变量是否存在
					for(int i=0;i<m_Fun.Args.Count;i++)
					{
						if(((CLSVariable)m_Fun.Args[i]).Name == tmpVarName)
						{
							tmpvar = (CLSVariable)m_Fun.Args[i];
							break;
						}
					}
					if(tmpvar == null)
					{
						//查找在过程、函数里变量Various是否存在
						for(int j=0;j<m_Fun.Various.Count;j++)
						{
							if(((CLSVariable)m_Fun.Various[j]).Name == tmpVarName)
							{
								tmpvar = (CLSVariable)m_Fun.Various[j];
								break;
							}
						}
					}
					if(tmpvar!=null)
					{
						switch(tmpvar.Type)
						{
							case EnumDataType.Integer:
								objPrintState.Expression = "printf(\"%d\"," + tmpVarStr  + ")";
								break;
							case EnumDataType.Float:
								objPrintState.Expression = "printf(\"%f\"," + tmpVarStr  + ")";
								break;
							case EnumDataType.Char:
								objPrintState.Expression = "printf(\"%c\"," + tmpVarStr  + ")";
								break;
							case EnumDataType.Long:
								objPrintState.Expression = "printf(\"%d\"," + tmpVarStr  + ")";
								break;
							case EnumDataType.Target:
								objPrintState.Expression = "printf(\"%p\"," + tmpVarStr  + ")";
								break;
							case EnumDataType.String:
								objPrintState.Expression = "printf(\"%s\"," + tmpVarStr  + ")";
								break;
						}
					}
					else
						ReStr += tmpVarStr + "变量不存在\n";
				}
				// Links the PRINT after the previous statement at the same level and makes it the
				// predecessor of the next one.
				if(m_clsPrevState!=null)
					objPrintState.PrevStatement = m_clsPrevState;
				m_clsPrevState = objPrintState;
				if(objPrintState.PrevStatement!=null)
				{
					objPrintState.PrevStatement.NextStatement = objPrintState;
				}
				int_line ++;
				return objPrintState;
			}
			else if(word == "dim")  //判断是否为dim语句
			{
				// Reached for DIM lines inside IF, FOR and WHILE bodies, because CreateCodeTree
				// takes a unit's body-level DIMs first. The variables join m_Fun, the enclosing
				// SUB, FUNCTION or main, not the block.
				ArrayList tmparraylist = GetDefVars(m_Codes[int_line-1].ToString());
				if(tmparraylist.Count!=0)
					m_Fun.Various.AddRange(tmparraylist);
				int_line ++;
				index = 0;
				return null;
			}
			else if(word == "call")    //判断是否为call语句
			{
				objCallState = new CLSStatement();
				// For "call show a%, 2" the name is "show" and the rest becomes the argument list,
				// giving the expression "show(a%, 2)".
				objCallState.FunctionName = GetWord(code.Remove(0,word.Length).Trim(),0);
				objCallState.Code = m_Codes[int_line - 1].ToString();
				objCallState.Expression = objCallState.FunctionName + "(" + code.Remove(0,word.Length).Trim().Remove(0,objCallState.FunctionName.Length).Trim() + ")";
				if(m_clsPrevState!=null)
					objCallState.PrevStatement = m_clsPrevState;
				if(objCallState.PrevStatement!=null)
				{
					objCallState.PrevStatement.NextStatement = objCallState;
				}
				objCallState.Owner = parent;
				objCallState.ID = int_line-1;
				objCallState.LineNo = int_line;
				m_clsPrevState = objCallState;
				int_line ++;
				return objCallState;
			}

			else if(IsFunction(code))    //判断是否为函数或过程
			{
				
				// IsFunction is true for known names and for any line whose remainder does not
				// start with "=". So "beep" becomes "beep()" and "show a%, 2" becomes "show(a%,
				// 2)".
				objFunState = new CLSStatement();
				objFunState.FunctionName = word;
				objFunState.Code = m_Codes[int_line - 1].ToString();
				objFunState.Expression = word + "(" + code.Remove(0,word.Length).Trim() + ")";
				if(m_clsPrevState!=null)
					objFunState.PrevStatement = m_clsPrevState;
				if(objFunState.PrevStatement!=null)
				{
					objFunState.PrevStatement.NextStatement = objFunState;
				}
				objFunState.Owner = parent;
				objFunState.ID = int_line-1;
				objFunState.LineNo = int_line;
				m_clsPrevState = objFunState;
				int_line ++;
				return objFunState;
			}
			else if(Getchc(ref index,code) == '(')     //判断是否为函数或自定义函数
			{
				// Each test in this chain calls Getchc and so advances index. This branch saw the
				// character right after the word, and the suffix test below looks at that same
				// character and takes its branch only when a "(" follows it.
				tmpNomalState = new CLSStatement();
				tmpNomalState.FunctionName = word;
				tmpNomalState.Code = ((string)m_Codes[int_line - 1]);
				// The whole entry is used as the expression unchanged, apart from what FormatCode
				// strips on output.
				tmpNomalState.Expression = m_Codes[int_line - 1].ToString();

				if(m_clsPrevState!=null)
					tmpNomalState.PrevStatement = m_clsPrevState;
				if(tmpNomalState.PrevStatement!=null)
				{
					tmpNomalState.PrevStatement.NextStatement = tmpNomalState;
				}
				tmpNomalState.Owner = parent;
				tmpNomalState.ID = int_line-1;
				tmpNomalState.LineNo = int_line;
				m_clsPrevState = tmpNomalState;
				int_line ++;
				return tmpNomalState;
			}

			else if(IsTypeKey(code[index-1]) != '\0' && code.Substring(index).StartsWith("("))       //判断是否自定义函数
			{
				if(Getchc(ref index,code) == '(')
				{
					tmpNomalState = new CLSStatement();
					tmpNomalState.FunctionName = word;
					// The suffix character is removed from the whole entry with Replace, so
					// "total%(3)" is stored as "total(3)". Every other occurrence of that
					// character in the entry is removed as well.
					tmpNomalState.Code = ((string)m_Codes[int_line - 1]).Replace(code[index-1].ToString(),"");
					if(m_clsPrevState!=null)
						tmpNomalState.PrevStatement = m_clsPrevState;
					if(tmpNomalState.PrevStatement!=null)
					{
						tmpNomalState.PrevStatement.NextStatement = tmpNomalState;
					}
					tmpNomalState.Owner = parent;
					tmpNomalState.ID = int_line-1;
					tmpNomalState.LineNo = int_line;
					m_clsPrevState = tmpNomalState;
					int_line ++;
					return tmpNomalState;
				}
			}
			else
			{
				// The fallback, mostly assignments such as "x = x + 1". The text is kept as
				// written, and CheckExpVar later adds a cast for the assigned variable.
				tmpNomalState = new CLSStatement();
				tmpNomalState.Expression = code;
				if(m_clsPrevState!=null)
					tmpNomalState.PrevStatement = m_clsPrevState;
				if(tmpNomalState.PrevStatement!=null)
				{
					tmpNomalState.PrevStatement.NextStatement = tmpNomalState;
				}
				tmpNomalState.Owner = parent;
				tmpNomalState.ID = int_line-1;
				tmpNomalState.LineNo = int_line;
				m_clsPrevState = tmpNomalState;
				int_line ++;
				return tmpNomalState;
			}
			// Reached after a DO that is not DO WHILE.
			return null;
		}
		/// <summary>
		/// 创建C文件代码
		/// </summary>
		private void CreateCodeFromTree()
		{
			// "prog.bas" gives "prog.ic" beside the source, and any existing file of that name is
			// replaced.
			if(System.IO.File.Exists(_CodePath.Remove(_CodePath.IndexOf("."),_CodePath.Length - _CodePath.IndexOf(".")) + ".ic"))
				System.IO.File.Delete(_CodePath.Remove(_CodePath.IndexOf("."),_CodePath.Length - _CodePath.IndexOf(".")) + ".ic");
			FileStream fswWrite = System.IO.File.Create(_CodePath.Remove(_CodePath.IndexOf("."),_CodePath.Length - _CodePath.IndexOf(".")) + ".ic");
			StreamWriter sw = new StreamWriter(fswWrite);
			// These let the lowercased QuickBasic words true and false compile as 1 and 0.
			sw.WriteLine("#define true 1");
			sw.WriteLine("#define false 0");
			// The global constants are declared once, before the first function.
			WriteVarious(GloblVars,sw);
			// Each function is written as its signature, "{", its declarations and its statements,
			// and a FUNCTION adds a final return of its RetVal. main comes first.
			foreach(CLSFunction fun in Subs)
			{
				sw.WriteLine(FormatCode(GetFunStr(fun)));
				sw.WriteLine(FormatCode("{"));
				WriteVarious(fun.Various,sw);
				for(int i=0;i<fun.Statements.Count;i++)
				{
					if(fun.Statements[i] is CLSForState)
					{
						CreateForCode((CLSForState)fun.Statements[i],sw,fun);
					}
					else if(fun.Statements[i] is CLSIFState)
					{
						CreateIFCode((CLSIFState)fun.Statements[i],sw,fun);
					}
					else if(fun.Statements[i] is CLSWhileState)
					{
						CreateWhileCode((CLSWhileState)fun.Statements[i],sw,fun);
					}
					else if(GetWord(((CLSStatement)(fun.Statements[i])).Expression,0)=="exit")
					{
						// "exit sub" becomes "return;" and "exit function" returns the function's
						// variable. Any other EXIT, such as "exit for", becomes "break;". The word
						// is read from index 5, so exactly one space must follow "exit".
						if(GetWord(((CLSStatement)(fun.Statements[i])).Expression,5)=="sub")
							sw.WriteLine("return;");
						else if(GetWord(((CLSStatement)(fun.Statements[i])).Expression,5)=="function")
							sw.WriteLine("return " + fun.RetVal.Name + ";");
						else
							sw.WriteLine("break;");
					}
					else
					{
						// CheckExpVar may rewrite the expression with a cast and appends any
						// undefined-name messages to ReStr. The line is written either way.
						CheckExpVar(((CLSStatement)(fun.Statements[i])),fun);
						sw.WriteLine(FormatCode(((CLSStatement)(fun.Statements[i])).Expression) + ";");
					}
				}
				// The return is appended after the last statement, even when an EXIT FUNCTION
				// already returned.
				if(fun.RetVal != null)
				{
					sw.WriteLine("return " + fun.RetVal.Name + ";");
				}
				sw.WriteLine(FormatCode("}"));
			}
			// Closing the writer flushes it and also closes the file stream beneath it.
			sw.Close();
		}
		/// <summary>
		/// 写出变量声明
		/// </summary>
		/// <param name="various">ArrayList类型，变量集合</param>
		/// <param name="sw">StreamWriter类型，中间代码文件流</param>
		private void WriteVarious(ArrayList various,StreamWriter sw)
		{
			// Each variable becomes one C declaration line. An Integer n gives "int n;", the
			// String constant msg with Value hi gives char msg[]="hi";, and max=10 gives "int
			// max=10;". A type outside these cases writes no type or name.
			for(int i=0;i<various.Count;i++)
			{
				string str = "";
				switch(((CLSVariable)(various[i])).Type)
				{
					case EnumDataType.Integer:
						str = str + "int ";
						str += ((CLSVariable)(various[i])).Name;
						break;
					case EnumDataType.Float:
						str = str + "float ";
						str += ((CLSVariable)(various[i])).Name;
						break;
					case EnumDataType.Long:
						str = str + "long ";
						str += ((CLSVariable)(various[i])).Name;
						break;
					// A Char variable gets only the word "char", with no name, and a message is
					// added to ReStr.
					case EnumDataType.Char:
						str = str + "char ";
						ReStr += "程序不支持字符变量！\n";
						break;
					case EnumDataType.String:
						str = str + "char ";
						str = str + ((CLSVariable)(various[i])).Name + "[]";
						break;
				}
				// A null Value gives a bare declaration ending in ";".
				if(((CLSVariable)(various[i])).Value != null)
				{
					if(((CLSVariable)(various[i])).Type == EnumDataType.String)
						str = str + "=\"" + ((CLSVariable)(various[i])).Value.ToString() + "\";";
					else if(((CLSVariable)(various[i])).Type == EnumDataType.Char)
						str = str + "='" + ((CLSVariable)(various[i])).Value.ToString() + "';";
					else
						str = str + "=" + ((CLSVariable)(various[i])).Value.ToString() + ";";
				}
				else
					str += ";";
				// FormatCode strips type suffixes outside quotes, so a suffix kept in a name
				// disappears here.
				sw.WriteLine(FormatCode(str));
			}
		}
		/// <summary>
		/// 创建while语句块的中间代码
		/// </summary>
		/// <param name="state">CLSWhileState类型，解析语句树中的while语句块</param>
		/// <param name="sw">StreamWriter类型，中间代码文件流</param>
		/// <param name="owner">CLSFunction类型，当前函数或过程对象</param>
		private void CreateWhileCode(CLSWhileState state,StreamWriter sw,CLSFunction owner)
		{
			// Writes the header and a braced body. Nested blocks recurse with the same owner, so
			// EXIT FUNCTION and variable checks inside loops refer to the enclosing function.
			sw.WriteLine(FormatCode(state.Expression));
			sw.WriteLine(FormatCode("{"));
			for(int i=0;i<state.whileParts.Count;i++)
			{
				if(state.whileParts[i] is CLSForState)
				{
					CreateForCode((CLSForState)state.whileParts[i],sw,owner);
				}
				else if(state.whileParts[i] is CLSWhileState)
				{
					CreateWhileCode((CLSWhileState)state.whileParts[i],sw,owner);
				}
				else if(state.whileParts[i] is CLSIFState)
				{
					CreateIFCode((CLSIFState)state.whileParts[i],sw,owner);
				}
				else if(GetWord(((CLSStatement)(state.whileParts[i])).Expression,0)=="exit")
				{
					if(GetWord(((CLSStatement)(state.whileParts[i])).Expression,5)=="sub")
						sw.WriteLine("return;");
					else if(GetWord(((CLSStatement)(state.whileParts[i])).Expression,5)=="function")
						sw.WriteLine("return " + owner.RetVal.Name + ";");
					else
						sw.WriteLine("break;");
				}
				else
				{
					CheckExpVar(((CLSStatement)(state.whileParts[i])),owner);
					sw.WriteLine(FormatCode(((CLSStatement)(state.whileParts[i])).Expression + ";"));
				}
			}
			sw.WriteLine(FormatCode("}"));
		}
		/// <summary>
		/// 创建for语句块的中间代码
		/// </summary>
		/// <param name="state">CLSForState类型，解析语句树中的for语句块</param>
		/// <param name="sw">StreamWriter类型，中间代码文件流</param>
		/// <param name="owner">CLSFunction类型，当前函数或过程对象</param>
		private void CreateForCode(CLSForState state,StreamWriter sw,CLSFunction owner)
		{
			// Takes the text between the first "(" and the last ")" of the header, then its first
			// ";" part: "for(i = 1;i<=10;i+=1)" gives "i = 1". CheckExpVar then checks that i is
			// declared. The cast it builds goes into this scratch statement, so the header is
			// written unchanged.
			string tmpstr=state.Expression.Substring(state.Expression.IndexOf("(")+1,state.Expression.LastIndexOf(")")-state.Expression.IndexOf("(") - 1);
			CLSStatement tmpstate = new CLSStatement();
			tmpstate.Expression = tmpstr.Trim().Split(';')[0];
			CheckExpVar(tmpstate,owner);
			sw.WriteLine(FormatCode(state.Expression));
			sw.WriteLine(FormatCode("{"));
			for(int i=0;i<state.forPart.Count;i++)
			{
				if(state.forPart[i] is CLSForState)
				{
					CreateForCode((CLSForState)state.forPart[i],sw,owner);
				}
				else if(state.forPart[i] is CLSIFState)
				{
					CreateIFCode((CLSIFState)state.forPart[i],sw,owner);
				}
				else if(state.forPart[i] is CLSWhileState)
				{
					CreateWhileCode((CLSWhileState)state.forPart[i],sw,owner);
				}
				else if(GetWord(((CLSStatement)(state.forPart[i])).Expression,0)=="exit")
				{
					if(GetWord(((CLSStatement)(state.forPart[i])).Expression,5)=="sub")
						sw.WriteLine("return;");
					else if(GetWord(((CLSStatement)(state.forPart[i])).Expression,5)=="function")
						sw.WriteLine("return " + owner.RetVal.Name + ";");
					else
						sw.WriteLine("break;");
				}
				else
				{
					CheckExpVar(((CLSStatement)(state.forPart[i])),owner);
					sw.WriteLine(FormatCode(((CLSStatement)(state.forPart[i])).Expression + ";"));
				}
			}
			sw.WriteLine(FormatCode("}"));
		}
		/// <summary>
		/// 创建IF语句块的中间代码
		/// </summary>
		/// <param name="state">CLSIFState类型，解析语句树中的IF语句块</param>
		/// <param name="sw">StreamWriter类型，中间代码文件流</param>
		/// <param name="owner">CLSFunction类型，当前函数或过程对象</param>
		private void CreateIFCode(CLSIFState state,StreamWriter sw,CLSFunction owner)
		{
			// An ELSEIF was parsed as an IF inside ElseParts, so it comes out as an "else" block
			// holding a nested if.
			sw.WriteLine(FormatCode(state.Expression));
			sw.WriteLine(FormatCode("{"));
			for(int i=0;i<state.TureParts.Count;i++)
			{
				if(state.TureParts[i] is CLSForState)
				{
					CreateForCode((CLSForState)state.TureParts[i],sw,owner);
				}
				else if(state.TureParts[i] is CLSIFState)
				{
					CreateIFCode((CLSIFState)state.TureParts[i],sw,owner);
				}
				else if(state.TureParts[i] is CLSWhileState)
				{
					CreateWhileCode((CLSWhileState)state.TureParts[i],sw,owner);
				}
				else if(GetWord(((CLSStatement)(state.TureParts[i])).Expression,0)=="exit")
				{
					if(GetWord(((CLSStatement)(state.TureParts[i])).Expression,5)=="sub")
						sw.WriteLine("return;");
					else if(GetWord(((CLSStatement)(state.TureParts[i])).Expression,5)=="function")
						sw.WriteLine("return " + owner.RetVal.Name + ";");
					else
						sw.WriteLine("break;");
				}
				else
				{
					CheckExpVar(((CLSStatement)(state.TureParts[i])),owner);
					sw.WriteLine(FormatCode(((CLSStatement)(state.TureParts[i])).Expression + ";"));
				}
			}
			sw.WriteLine(FormatCode("}"));
			// The else block is written only when ElseParts has entries.
			if(state.ElseParts!=null && state.ElseParts.Count!=0)
			{
				sw.WriteLine("else");
				sw.WriteLine(FormatCode("{"));
				for(int i=0;i<state.ElseParts.Count;i++)
				{
					if(state.ElseParts[i] is CLSForState)
					{
						CreateForCode((CLSForState)state.ElseParts[i],sw,owner);
					}
					else if(state.ElseParts[i] is CLSIFState)
					{
						CreateIFCode((CLSIFState)state.ElseParts[i],sw,owner);
					}
					else if(state.ElseParts[i] is CLSWhileState)
					{
						CreateWhileCode((CLSWhileState)state.ElseParts[i],sw,owner);
					}
					else if(GetWord(((CLSStatement)(state.ElseParts[i])).Expression,0)=="exit")
					{
						if(GetWord(((CLSStatement)(state.ElseParts[i])).Expression,5)=="sub")
							sw.WriteLine("return;");
						else if(GetWord(((CLSStatement)(state.ElseParts[i])).Expression,5)=="function")
							sw.WriteLine("return " + owner.RetVal.Name + ";");
						else
							sw.WriteLine("break;");
					}
					else
					{
						CheckExpVar(((CLSStatement)(state.ElseParts[i])),owner);
						sw.WriteLine(FormatCode(((CLSStatement)(state.ElseParts[i])).Expression + ";"));
					}
				}
				sw.WriteLine("}");
			}
		}
		private void DefOtherVar()
		{
			
		}
		private void ReadWhileCode(CLSWhileState state)
		{

		}
		private void ReadForCode(CLSForState state)
		{
			
		}
		private void ReadIFCode(CLSIFState state)
		{
			
		}
		/// <summary>
		/// Builds the C header from RetVal and Args: "function total%(n%, s$)" gives "int total(int
		/// n,char *s)". A SUB or main gives "void ...", and a String return type is written as "int
		/// *".
		/// </summary>
		private string GetFunStr(CLSFunction fun)   //获得函数或过程结构声明
		{
			string funStr="";
			if(fun.RetVal == null)
			{
				funStr += "void ";
			}
			else
			{
				switch(fun.RetVal.Type)
				{
					case EnumDataType.Integer:
						funStr += "int ";
						break;
					case EnumDataType.Float:
						funStr += "float ";
						break;
					case EnumDataType.Long:
						funStr += "long ";
						break;
					case EnumDataType.Single:
						funStr += "single ";
						break;
					case EnumDataType.Char:
						funStr += "char ";
						break;
					case EnumDataType.String:
						funStr += "int *";
						break;
				}
			}
			funStr += fun.funName + "(";
			for(int i=0;i<fun.Args.Count;i++)
			{
				switch(((CLSVariable)(fun.Args[i])).Type)
				{
					case EnumDataType.Integer:
						funStr += "int " + ((CLSVariable)(fun.Args[i])).Name;
						break;
					case EnumDataType.Float:
						funStr += "float " + ((CLSVariable)(fun.Args[i])).Name;
						break;
					case EnumDataType.Long:
						funStr += "long " + ((CLSVariable)(fun.Args[i])).Name;
						break;
					case EnumDataType.Single:
						funStr += "single " + ((CLSVariable)(fun.Args[i])).Name;
						break;
					case EnumDataType.Char:
						funStr += "char " + ((CLSVariable)(fun.Args[i])).Name;
						break;
					case EnumDataType.String:
						funStr += "char *" + ((CLSVariable)(fun.Args[i])).Name;
						break;
				}
				// Commas go only between arguments, with no space after them.
				if(i<fun.Args.Count-1)
					funStr += ",";
			}
			return funStr + ")";
		}
		/// <summary>
		/// 格式化C代码
		/// </summary>
		/// <param name="code">C代码</param>
		/// <returns></returns>
		private string FormatCode(string code)
		{
			// Removes the suffixes #, &, !, $ and % outside string literals and keeps them inside.
			// a% = b# + 1 becomes a = b + 1, while "50%" in quotes is kept. The C operators "&&"
			// and "!=" are kept.
			string funRt="";
			for(int i=0;i<code.Length;i++)
			{
				if(code[i] =='"')
				{
					// IsString is the shared field, so a literal left open at the end of one line
					// is still open at the start of the next call.
					if(!IsString)
						IsString = true;
					else
						IsString = false;
					funRt += code[i].ToString();
				}
				else if(code[i] =='#')
				{
					if(IsString)
						funRt += code[i].ToString();
				}
				else if(code[i] =='&')
				{
					if(IsString)
						funRt += code[i].ToString();
					else if(code.Substring(i+1).StartsWith("&"))
						funRt += code[i].ToString() + code[++i].ToString();
				}
				else if(code[i] =='!')
				{
					// "!" survives only as the first character of "!=", which GetExpStr produces
					// from "<>". Before "==" or anything else it is treated as a suffix and
					// dropped.
					if(IsString || (code.Substring(i+1).StartsWith("=") && !code.Substring(i+1).StartsWith("==")))
						funRt += code[i].ToString();
				}
				else if(code[i] =='$')
				{
					if(IsString)
						funRt += code[i].ToString();
				}
				else if(code[i] =='%')
				{
					if(IsString)
						funRt += code[i].ToString();
				}
				else
				{
					funRt += code[i].ToString();
				}
			}
			return funRt;
		}
		/// <summary>
		/// 加载Xml文件成文档对象
		/// </summary>
		/// <param name="strPath">Xml文件路径</param>
		/// <returns></returns>
		private XmlDocument LoadXml(string strPath)
		{
			// Sets the current directory to the application folder while the file is read, and
			// back afterwards, so a relative source path still names the source's folder.
			string strCurrent = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
			XmlDocument xdMyDoc = new XmlDocument();
			// With no resolver set, external DTDs and entities referenced by the file are not
			// fetched.
			xdMyDoc.XmlResolver = null;
			FileStream fsPlugIns = new FileStream(strPath,FileMode.Open,FileAccess.Read);
			XmlTextReader tdrPlugIns = new XmlTextReader(fsPlugIns);
			tdrPlugIns.XmlResolver = null;
			xdMyDoc.Load(tdrPlugIns);
			fsPlugIns.Close();
			tdrPlugIns.Close();
			Directory.SetCurrentDirectory(strCurrent);
			return xdMyDoc;
		}
		/// <summary>
		/// 检查语句中的变量是否已定义
		/// </summary>
		/// <param name="state">CLSStatement类型，语句对象</param>
		/// <param name="owner">CLSFunction类型，当前函数或過程对象</param>
		/// <returns></returns>
		private bool  CheckExpVar(CLSStatement state,CLSFunction owner)
		{
			int index=0;
			bool Rt = true;
			// A statement with a FunctionName (PRINT, CALL and call-like lines) is checked only
			// for that name, first in Subs and then in the name attributes of funs.xml. A missing
			// name is appended to ReStr.
			if(state.FunctionName !="" && state.FunctionName !=null)
			{
				bool datafunrt=false;
				for(int i=0;i<Subs.Count;i++)
				{
					if(((CLSFunction)_Subs[i]).funName==state.FunctionName)
						datafunrt=true;
				}
				if(!datafunrt)
				{
					XmlNodeList strFuns = m_Funs.SelectNodes("/function/fun");
					for(int i=0;i<strFuns.Count;i++)
					{
						if(strFuns[i].Attributes.GetNamedItem("name").Value == state.FunctionName)
							datafunrt = true;
					}
					if(!datafunrt)
					{
						ReStr = ReStr + state.FunctionName + "函数/过程不存在！\n";
						Rt = false;
					}
				}
			}
			else if(GetSite(state.Expression,m_DefKey) == "=")
			{
				// Otherwise, a statement containing "=" but neither "<=" nor ">=" is an
				// assignment. Its first word is the assigned variable, looked up in the owner's
				// Args and then in its Various.
				string tmpstr1 = GetstrWord(state.Expression,ref index);
				bool tmprt = false;
				for(int i=0;i<owner.Args.Count;i++)
				{
					if(((CLSVariable)(owner.Args[i])).Name == tmpstr1)
					{
						tmprt = true;
					}
				}
				if(!tmprt)
				{
					for(int i=0;i<owner.Various.Count;i++)
					{
						if(((CLSVariable)(owner.Various[i])).Name == tmpstr1)
						{
							tmprt = true;
						}
					}
				}
				if(!tmprt)
				{
					ReStr = ReStr + "\"" + state.Expression + "\"中变量: " + tmpstr1 + " 未定义！";
					Rt = false;
				}
				else
				{
					// The right side is wrapped in a cast for Integer, Long and Float targets: "n%
					// = n% + 1" with n an Integer becomes "n=(int)(n% + 1)", and FormatCode later
					// gives "n=(int)(n + 1)". The right side is the text between the first and
					// second "=". Other types are left unchanged.
					int tmpType;
					tmpType = GetVarType(tmpstr1,owner);
					switch(tmpType)
					{
						case(int)EnumDataType.Integer:
							state.Expression = tmpstr1 + "=(int)(" + state.Expression.Split('=')[1].Trim() + ")";
							break;
						case(int)EnumDataType.Long:
							state.Expression = tmpstr1 + "=(long)(" + state.Expression.Split('=')[1].Trim() + ")";
							break;
						case(int)EnumDataType.Float:
							state.Expression = tmpstr1 + "=(float)(" + state.Expression.Split('=')[1].Trim() + ")";
							break;
					}
				}
			}
			// The result is false when anything was reported.
			return Rt;
		}
		#endregion
		#region 正则匹配相关.解析code字符数组
		/// <summary>
		/// 取得一个字符
		/// </summary>
		/// <param name="int_ChrIndex">指示当前字符以字符数组的索引</param>
		/// <param name="code">要读取的代码字符数组</param>
		/// <returns></returns>
		private char  Getchc(ref int int_ChrIndex,string code)
		{
			// Returns the character at the index and advances the index. Past the end it returns
			// '\0' and leaves the index where it is.
			char[] charArray = code.ToCharArray();
			if(int_ChrIndex < charArray.Length)
			{
				char ch = charArray[int_ChrIndex];
				int_ChrIndex++;
				return ch;
			}
			return '\0';
		}
		/// <summary>
		/// 取得一个单词并将索引减1，可以不影响下一次取值
		/// </summary>
		/// <param name="code">要读取的代码字符数组</param>
		/// <param name="int_ChrIndex">指示当前读取的索引</param>
		/// <returns></returns>
		private string GetstrWord(string code,ref int int_ChrIndex)
		{
			// A word is a run of ASCII letters, digits and underscores read from the index. The
			// one-character overshoot is undone, so the index ends on the first character after
			// the word. The 30-element buffer holds at most 29 characters plus the terminator, and
			// a longer word throws IndexOutOfRangeException.
			int index = 0;
			char[] str=new char[30];
			char t=Getchc(ref int_ChrIndex,code);
			if((t>=65 && t<=90)||(t>=97 && t<=122) || t=='_' || (t>=48 && t<=57))
			{
				while((t>=65 && t<=90)||(t>=97 && t<=122) || t=='_' || (t>=48 && t<=57))
				{
					if(t == '\0')
					{
						break;
					}
					str[index++]=t;
					t=Getchc(ref int_ChrIndex,code);
				}
				str[index++]='\0';
				int_ChrIndex--;
				return JoinString(str,str.Length);
			}
			// With no word at the index, the index is moved back one and null is returned. This
			// restores it only when Getchc advanced, not when the index was already past the end.
			int_ChrIndex--;
			return null;
		}
		/// <summary>
		/// 取得一个单词，并不会影响下一次取值
		/// </summary>
		/// <param name="code">要读取的代码字符数组</param>
		/// <param name="int_ChrIndex">指示当前读取的索引</param>
		/// <returns></returns>
		private string GetWord(string code, int int_ChrIndex)
		{
			// Same scan as GetstrWord, but the index is a copy, so this is a lookahead that leaves
			// the caller's position unchanged: "exit sub" read from index 5 gives "sub".
			int index = 0;
			char[] str=new char[30];
			char t=Getchc(ref int_ChrIndex,code);
			if((t>=65 && t<=90)||(t>=97 && t<=122) || t=='_' || (t>=48 && t<=57))
			{
				while((t>=65 && t<=90)||(t>=97 && t<=122) || t=='_' || (t>=48 && t<=57))
				{
					if(t == '\0')
					{
						break;
					}
					str[index++]=t;
					t=Getchc(ref int_ChrIndex,code);
				}
				str[index++]='\0';
				int_ChrIndex--;
				return JoinString(str,str.Length);
			}
			int_ChrIndex--;
			return null;
		}
		/// <summary>
		/// 格式化字符数组
		/// </summary>
		/// <param name="array">字符数组</param>
		/// <param name="Length">字符数组长度</param>
		/// <returns></returns>
		private string JoinString(char[] array,int Length)
		{
			// Stops at the first '\0', which GetstrWord and GetWord write after the word, so the
			// rest of the buffer is ignored.
			string str = "";
			if(array.Length > 0)
			{
				for(int i=0;i<Length;i++)
				{
					if(array[i] == '\0')
						break;
					str += array[i];
				}
			}
			return str;
		}
		/// <summary>
		/// 将读取的代码写入代码容器
		/// </summary>
		/// <param name="strCodes">待写入的代码</param>
		private void SetCodeToVar(string strCodes)  //对载入代码进行预处理
		{
			// Splits one lowered line into statements at ':', '{' and '}' outside quotes, and
			// drops everything from an apostrophe outside quotes. x = 1: print "a:b" 'note gives
			// the entries x = 1 and print "a:b".
			string tmpStr = string.Empty;
			for(int i=0;i<strCodes.Length;i++)
			{
				if(strCodes[i] == '\'')
				{
					if(IsString)
					{
						// Inside a literal, an apostrophe is copied together with the character
						// after it, which the loop then skips.
						tmpStr = tmpStr + strCodes[i].ToString() + strCodes[++i].ToString();
					}
					else
					{
						if(tmpStr != string.Empty)
						{
							m_Codes.Add(tmpStr.Trim());
							tmpStr = string.Empty;
						}
						return ;
					}
				}
				else if(strCodes[i] == '"')
				{
					if(!IsString)
						IsString = true;
					else
						IsString = false;
					tmpStr += strCodes[i].ToString();
				}
				else if(strCodes[i] == '{' || strCodes[i] == '}')
				{
					if(IsString)
					{
						tmpStr += strCodes[i].ToString();
					}
					else
					{
						if(tmpStr != string.Empty)
						{
							m_Codes.Add(tmpStr.Trim());
						}
						tmpStr = string.Empty;
					}

				}
				else if(strCodes[i] == ':')
				{
					if(IsString)
					{
						tmpStr += strCodes[i].ToString();
					}
					else
					{
						// Unlike the brace case, a ':' adds the collected text even when it is
						// empty, so "a::b" yields an empty entry between "a" and "b".
						m_Codes.Add(tmpStr.Trim());
						tmpStr = string.Empty;
					}
				}
				else
				{
					tmpStr += strCodes[i];
				}
			}
			// Text after the last separator is added as the final entry.
			if(tmpStr != string.Empty)
			{
				m_Codes.Add(tmpStr.Trim());
				tmpStr = string.Empty;
			}

		}
		/// <summary>
		/// 取得定义语句的变量数组
		/// </summary>
		/// <param name="strDef">待解析的语句</param>
		/// <returns></returns>
		private ArrayList GetDefVars(string strDef)  //返回定义语句的变量集合
		{
			// Handles three forms by token count. "dim a%" takes its type from the suffix, which
			// is then removed, and "dim a" keeps its name. "dim a as integer" names the type.
			// "dim s as string * 20" also sets Max to 20. Any other count keeps the name as
			// written, with no type set.
			ArrayList tmp_va = new ArrayList();
			// Splits on single spaces, and token positions fix the form, so the four-token form
			// reads the name from position 1 and the type from position 3.
			string[] strArr = strDef.Split(' ');
			string[] strArr1 = strArr[1].Split(',');//带分隔符的变量集合
			for(int i=0;i<strArr1.Length;i++)
			{
				CLSVariable tmpVar = new CLSVariable();
				tmpVar.Name = strArr1[i];
				if(strArr.Length == 2)//没有指定数据类型和大小
				{
					tmpVar.Name = strArr1[i].TrimEnd(m_TypeKeys);
					// In the suffix form the type comes from the last character of the whole comma
					// list, so "dim i%,j%" gives two Integers named i and j.
					switch(strArr[1][strArr[1].Length-1])
					{
						case '"':
							break;
						case '%':
							tmpVar.Type = EnumDataType.Integer;
							break;
						case '#':
							tmpVar.Type = EnumDataType.Float;
							break;
						case '&':
							tmpVar.Type = EnumDataType.Long;
							break;
						case '!':
							tmpVar.Type = EnumDataType.Float;
							break;
						case '$':
							tmpVar.Type = EnumDataType.String;
							break;
						case 'd':
							tmpVar.Type = EnumDataType.Float;
							break;
					}
				}
				else if(strArr.Length == 4)//指定了数据类型
				{
					// Here and in the six-token form the name is the whole second token, commas
					// included.
					tmpVar.Name = strArr[1];
					if(strArr[3] == "integer")
						tmpVar.Type = EnumDataType.Integer;
					else if(strArr[3] == "long")
						tmpVar.Type = EnumDataType.Long;
					else if(strArr[3] == "double")
						tmpVar.Type = EnumDataType.Float;
					else if(strArr[3] == "single")
						tmpVar.Type = EnumDataType.Float;
					else if(strArr[3] == "string")
						tmpVar.Type = EnumDataType.String;
					else if(strArr[3] == "char")
						tmpVar.Type = EnumDataType.Char;
					else if(strArr[3] == "boolean")    //定义布尔变量
						tmpVar.Type = EnumDataType.Integer;
				}
				else if(strArr.Length == 6)//指定数据类型和变量长度
				{
					tmpVar.Name = strArr[1];
					if(strArr[3] == "string")
						tmpVar.Type = EnumDataType.String;
					// int.Parse throws FormatException when the length is not a number.
					tmpVar.Max = int.Parse(strArr[5]);
				}
				tmp_va.Add(tmpVar);
			}
			return tmp_va;
		}
		/// <summary>
		/// 检查变量类型
		/// </summary>
		/// <param name="strValue"></param>
		/// <returns></returns>
		private EnumDataType CheckVarType(string strValue)
		{
			// A quoted value is a String and one containing '.' is a Float. Any other text must
			// parse as a long, so a constant defined from another constant's name throws
			// FormatException.
			if(strValue.StartsWith("\""))
				return EnumDataType.String;
			else if(strValue.IndexOf(".")!=-1)
				return EnumDataType.Float;
			else
			{
				// 65535 and below, negatives included, give Integer, while "70000" gives Long.
				if(long.Parse(strValue)<=65535)
					return EnumDataType.Integer;
				else
					return EnumDataType.Long;
			}
		}
		/// <summary>
		/// 检查是否是类型结束符
		/// </summary>
		/// <param name="key">字符类型</param>
		/// <returns></returns>
		private char IsTypeKey(char key)
		{
			// Returns the character itself when it is a suffix and '\0' otherwise. 'd' is accepted
			// here, although m_TypeKeys lacks it.
			if(key == '#' || key =='!' || key == '$' || key == '%' || key == 'd' || key == '&')
				return key;
			else
				return '\0';
		}
		/// <summary>
		/// 整理表达式
		/// </summary>
		/// <param name="Exp"></param>
		/// <returns></returns>
		private string GetExpStr(string Exp)
		{
			// Converts QuickBasic comparisons to C: "<>" becomes "!=", a lone "=" becomes "==",
			// and "<=" and ">=" are skipped over unchanged. "a<>b or c=1" gives "a!=b or c==1".
			for(int i=0;i<Exp.Length;i++)
			{
				if(Exp[i] == '<')
				{
					if(Exp[i+1] == '>')
					{
						Exp = Exp.Remove(i,2);
						Exp = Exp.Insert(i,"!=");
						// The index moves past the inserted two characters so the new "=" is not
						// doubled.
						i ++;
					}
					else if(Exp[i+1] == '=')
					{
						i ++;
					}
				}
				else if(Exp[i]=='>')
				{
					if(Exp[i+1] == '=')
					{
						i ++;
					}
				}
				else if(Exp[i] == '=')
				{
					Exp = Exp.Remove(i,1);
					Exp = Exp.Insert(i,"==");
					// Skips past the inserted "==" so it is not processed again.
					i = i + 2;
				}
			}
			return Exp;
		}
		/// <summary>
		/// 从函数下的变量集合中查找变量类型
		/// </summary>
		/// <param name="varname">变量名称</param>
		/// <param name="owner">函数对象</param>
		/// <returns></returns>
		private int GetVarType(string varname,CLSFunction owner)
		{
			// Looks in Args first and then in Various, so an argument shadows a local of the same
			// name. A name in neither is reported and gives -1, which matches none of
			// CheckExpVar's cases.
			CLSVariable tmpvar = null;
			//查找参数变量是否存在
			for(int i=0;i<owner.Args.Count;i++)
			{
				if(((CLSVariable)owner.Args[i]).Name == varname)
				{
					tmpvar = (CLSVariable)owner.Args[i];
					break;
				}
			}
			if(tmpvar == null)
			{
				//查找在过程、函数里变量Various是否存在
				for(int j=0;j<owner.Various.Count;j++)
				{
					if(((CLSVariable)owner.Various[j]).Name == varname)
					{
						tmpvar = (CLSVariable)owner.Various[j];
						break;
					}
				}
			}
			if(tmpvar == null)
			{
				ReStr = ReStr + varname + "变量不存在\n";
				return -1;
			}
			else
				return (int)tmpvar.Type;
		}
		/// <summary>
		/// 取得带有某个分隔符的字符串
		/// </summary>
		/// <param name="strExpression">字符串</param>
		/// <param name="strSilpt">分隔符组</param>
		/// <returns></returns>
		private string GetSite(string strExpression,string[] strSilpt)
		{

			// The order of strSilpt decides the result when several delimiters occur. The result
			// is null when none occurs.
			for(int i=0;i<=strSilpt.Length-1;i++)
			{
				if(strExpression.IndexOf(strSilpt[i])!=-1)
				{
					return strSilpt[i];
				}
			}
			return null;
		}
		/// <summary>
		/// 检查是否是函数
		/// </summary>
		/// <param name="strCode">代码</param>
		/// <returns></returns>
		private bool IsFunction(string strCode)
		{
			// True when the first word names a sub, function or funs.xml entry, or when the rest
			// of the line, past a type suffix, does not start with "=". "beep" is a call and
			// "x = 5" and "x% = 5" are not.
			int index = 0;
			// Subs holds main and the units whose END was already reached, so a SUB used before
			// its definition is not found there and falls through to funs.xml and the "=" test.
			string word = GetstrWord(strCode,ref index).Trim();
			bool rt = false;
			for(int i=0;i<Subs.Count;i++)
			{
				if(((CLSFunction)_Subs[i]).funName==word)
					rt=true;
			}
			if(!rt)
			{
				XmlNodeList strFuns = m_Funs.SelectNodes("/function/fun");
				for(int i=0;i<strFuns.Count;i++)
				{
					if(strFuns[i].Attributes.GetNamedItem("name").Value == word)
						rt = true;
				}
			}
			// Replace removes every occurrence of the word, so "a = a + 1" leaves "=  + 1" and
			// still counts as an assignment.
			if(!rt && !strCode.Replace(word,"").Trim().TrimStart(m_TypeKeys).Trim().StartsWith("="))
			{
				rt = true;
			}
			return rt;
		}
		#endregion
		/// <summary>
		/// 开始解析
		/// </summary>
		public void Parse()
		{
			// The stages must run in this order: ReadCode fills m_Codes, CreateCodeTree needs it
			// and loads m_Funs, and CreateCodeFromTree needs both the tree and m_Funs for its
			// checks.
			ReadCode();    //先读取QuickBasic代码
			CreateCodeTree();  //创建语句树型数据结构
			// The .ic file is written even when problems were reported.
			CreateCodeFromTree();
			// With no messages, ReStr becomes "0" and RePath names the written file, such as
			// "prog.ic" for "prog.bas". Otherwise RePath is not set here.
			if(ReStr == "" || ReStr == null)
			{
				ReStr = "0";
				RePath = _CodePath.Remove(_CodePath.IndexOf("."),_CodePath.Length - _CodePath.IndexOf(".")) + ".ic";
			}
		}
	}
}
