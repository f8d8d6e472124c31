/*
 * Tests for the QBasic translator. Each test gets its own empty temp folder, writes robot.bas
 * there and calls Parse. A successful run leaves ReStr "0" and RePath pointing at the translated
 * file, which the test then compares line by line. A failed run leaves a message in ReStr and a
 * null RePath. The constructor creates the folder and Dispose deletes it with everything the
 * translator wrote.
 */
using System;
using System.IO;
using QBTree;
using Xunit;

public class QBasicTests : IDisposable
{
	// The output path is cut at the first dot, so the folder has none.
	private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "qbasic" + Guid.NewGuid().ToString("N"));

	public QBasicTests()
	{
		Directory.CreateDirectory(m_Folder);
	}

	public void Dispose()
	{
		// The recursive delete also removes the robot.ic that each successful Parse writes next to
		// robot.bas.
		Directory.Delete(m_Folder, true);
	}

	/// <summary>
	/// The source name is robot.bas in every test, so a successful translation is expected at
	/// robot.ic in the same folder.
	/// </summary>
	private QBasic Parse(params string[] lines)
	{
		string path = Path.Combine(m_Folder, "robot.bas");
		File.WriteAllLines(path, lines);
		QBasic basic = new QBasic();
		basic.CodePath = path;
		basic.Parse();
		return basic;
	}

	/// <summary>
	/// ReStr is checked first, so a failed translation fails here with its message shown. The lines
	/// are joined with "\n" so the comparison does not depend on the platform's line ending.
	/// </summary>
	private static string Translation(QBasic basic)
	{
		Assert.Equal("0", basic.ReStr);
		return string.Join("\n", File.ReadAllLines(basic.RePath));
	}

	[Fact]
	public void TranslatesEachStatementKind()
	{
		// Covers every statement form in one program: a descending FOR, one-line IF with PRINT, an
		// assignment and a call, a block IF with ELSEIF, WHILE, DO WHILE, and a SUB and a FUNCTION
		// defined after the main code.
		QBasic basic = Parse("DIM a AS INTEGER", "DIM i AS INTEGER", "a = 5", "PRINT \"hi\"",
			"FOR i = 10 TO 1 STEP -2", "a = a + i", "NEXT i",
			"IF a > 1 THEN PRINT a", "IF a > 1 THEN a = a - 1", "IF a > 1 THEN motor 0, a",
			"IF a > 3 THEN", "CALL show(a)", "ELSEIF a > 1 THEN", "a = 1", "ELSE", "a = 0", "END IF",
			"WHILE a > 0", "a = a - 1", "WEND",
			"DO WHILE a < 5", "a = total(a)", "LOOP",
			"SUB show(n%)", "CONST k = 2", "PRINT n", "IF n > k THEN", "EXIT SUB", "END IF", "END SUB",
			"FUNCTION total%(n%)", "total = n + 1", "END FUNCTION");

		Assert.Equal(Path.Combine(m_Folder, "robot.ic"), basic.RePath);
		// The translation starts with two #define lines and wraps the top-level code in main, with
		// SUB and FUNCTION bodies after it. Each assignment is cast as "(int)(...)", and CALL
		// arguments gain an extra pair of parentheses. FOR i = 10 TO 1 STEP -2 becomes for(i =
		// 10;i>=1;i-=2), since a negative step turns the test into >=. ELSEIF becomes an if nested
		// in the else. A FUNCTION declares a local with its own name and returns it, and EXIT SUB
		// becomes return.
		Assert.Equal(string.Join("\n", "#define true 1", "#define false 0",
			"void main()", "{", "int a;", "int i;", "a=(int)(5);", "printf( \"hi\");",
			"for(i = 10;i>=1;i-=2)", "{", "a=(int)(a + i);", "}",
			"if(a > 1)", "{", "printf(\"%d\",a);", "}", "if(a > 1)", "{", "a=(int)(a - 1);", "}", "if(a > 1)", "{", "motor(0, a);", "}",
			"if(a > 3)", "{", "show((a));", "}", "else", "{", "if(a > 1)", "{", "a=(int)(1);", "}", "else", "{", "a=(int)(0);", "}", "}",
			"while(a > 0)", "{", "a=(int)(a - 1);", "}",
			"while(a < 5)", "{", "a=(int)(total(a));", "}", "}",
			"void show(int n)", "{", "int k =2;", "printf(\"%d\",n);", "if(n > k)", "{", "return;", "}", "}",
			"int total(int n)", "{", "int total;", "total=(int)(n + 1);", "return total;", "}"), Translation(basic));
	}

	[Fact]
	public void TopLevelConstIsDeclaredOnceBeforeMain()
	{
		// A CONST outside any SUB is emitted once as a global before main, so the SUB can use k. A
		// CONST inside a SUB, as in the test above, stays local.
		QBasic basic = Parse("CONST k = 2", "DIM a AS INTEGER", "a = k * 3", "CALL show(a)",
			"SUB show(n%)", "DIM b AS INTEGER", "b = n + k", "END SUB");

		Assert.Equal(string.Join("\n", "#define true 1", "#define false 0", "int k =2;",
			"void main()", "{", "int a;", "a=(int)(k * 3);", "show((a));", "}",
			"void show(int n)", "{", "int b;", "b=(int)(n + k);", "}"), Translation(basic));
	}

	[Fact]
	public void ConditionsKeepTheCOperatorsAndWholeNames()
	{
		// <> becomes !=, AND becomes &&, OR becomes ||, and = in a condition becomes ==. "score"
		// and "color" both contain "or", and both must come through whole.
		QBasic basic = Parse("DIM score AS INTEGER", "DIM color AS INTEGER",
			"IF score <> 1 AND color > 0 THEN", "score = 0", "END IF",
			"WHILE score < 5 OR color = 2", "score = score + 1", "WEND",
			"DO WHILE score <> 0 AND color <> 0", "score = 0", "LOOP");

		Assert.Equal(string.Join("\n", "#define true 1", "#define false 0", "void main()", "{", "int score;", "int color;",
			"if(score != 1 && color > 0)", "{", "score=(int)(0);", "}",
			"while(score < 5 || color == 2)", "{", "score=(int)(score + 1);", "}",
			"while(score != 0 && color != 0)", "{", "score=(int)(0);", "}", "}"), Translation(basic));
	}

	[Fact]
	public void TranslatesSuffixesPlainNamesAndHeadersWithoutParameters()
	{
		// The % suffix is dropped, and a DIM without a type gives int. The DIM inside the IF is
		// hoisted to the declarations at the top of main. The SUB written before the main code
		// still comes out after main. Headers without parentheses gain an empty ().
		QBasic basic = Parse("SUB show", "PRINT \"x\"", "END SUB",
			"DIM count", "DIM a%", "DIM dist AS INTEGER",
			"IF dist > 0 THEN", "DIM b AS INTEGER", "b = dist", "END IF",
			"a% = 1", "count=dist", "PRINT a%", "CALL show",
			"FUNCTION one()", "one = 1", "END FUNCTION",
			"FUNCTION half(n)", "half = n / 2", "END FUNCTION",
			"FUNCTION two%", "two = 2", "END FUNCTION");

		Assert.Equal(string.Join("\n", "#define true 1", "#define false 0",
			"void main()", "{", "int count;", "int a;", "int dist;", "int b;",
			"if(dist > 0)", "{", "b=(int)(dist);", "}", "a=(int)(1);", "count=(int)(dist);", "printf(\"%d\",a);", "show();", "}",
			"void show()", "{", "printf( \"x\");", "}",
			"int one()", "{", "int one;", "one=(int)(1);", "return one;", "}",
			"int half(int n)", "{", "int half;", "half=(int)(n / 2);", "return half;", "}",
			"int two()", "{", "int two;", "two=(int)(2);", "return two;", "}"), Translation(basic));
	}

	[Fact]
	public void RelativeSourcePathWritesTheTranslationBesideTheSource()
	{
		// With a relative CodePath, RePath stays relative and the file is written in the current
		// folder. The current folder is process-wide, so it is restored in finally. Test
		// parallelization is turned off for the assembly.
		File.WriteAllLines(Path.Combine(m_Folder, "robot.bas"), new[] { "beep" });
		string current = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(m_Folder);
		try
		{
			QBasic basic = new QBasic();
			basic.CodePath = "robot.bas";
			basic.Parse();
			Assert.Equal("robot.ic", basic.RePath);
		}
		finally
		{
			Directory.SetCurrentDirectory(current);
		}
		// Checked after the folder is restored, so the full path is used.
		Assert.True(File.Exists(Path.Combine(m_Folder, "robot.ic")));
	}

	/// <summary>
	/// Each bad line follows a valid DIM. The messages must match exactly: the first quotes the
	/// line and has no trailing newline, while the other three end in "\n".
	/// </summary>
	[Theory]
	[InlineData("b = 1", "\"b = 1\"中变量: b 未定义！")]
	[InlineData("CALL nosuch(a)", "nosuch函数/过程不存在！\n")]
	[InlineData("DIM c AS CHAR", "程序不支持字符变量！\n")]
	[InlineData("PRINT x", "x变量不存在\n")]
	public void ReportsTheProblemAndSetsNoPath(string line, string message)
	{
		QBasic basic = Parse("DIM a AS INTEGER", line);

		Assert.Equal(message, basic.ReStr);
		Assert.Null(basic.RePath);
	}
}
