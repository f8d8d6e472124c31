// Stand-in for the C lexer that 004_Rule uses (AntlrParse.CLexer), which is not part of this source: a small
// hand-written lexer on the Antlr3 runtime. It gives one CommonToken per C token (identifiers and keywords,
// numbers, string and char literals, operators and punctuation) and leaves whitespace and comments out.
namespace AntlrParse
{
	using Antlr.Runtime;

	public class CLexer : Lexer
	{
		public const int IDENTIFIER = 4, NUMBER = 5, STRING = 6, CHAR = 7, OPERATOR = 8;
		// Longest first, so that ">>=" is taken before ">>" and ">".
		private static readonly string[] Operators = { ">>=", "<<=", "...", "->", "++", "--", "<<", ">>", "<=", ">=",
			"==", "!=", "&&", "||", "+=", "-=", "*=", "/=", "%=", "&=", "|=", "^=", "##" };

		public CLexer(ICharStream input) : base(input)
		{
		}

		public override void mTokens()
		{
			int c = input.LA(1);
			if (char.IsWhiteSpace((char)c))
			{
				input.Consume();
				Skip();
			}
			else if (c == '/' && input.LA(2) == '/')
			{
				while (input.LA(1) != '\n' && input.LA(1) != CharStreamConstants.EndOfFile) input.Consume();
				Skip();
			}
			else if (c == '/' && input.LA(2) == '*')
			{
				input.Consume();
				input.Consume();
				while (!(input.LA(1) == '*' && input.LA(2) == '/') && input.LA(1) != CharStreamConstants.EndOfFile) input.Consume();
				input.Consume();
				input.Consume();
				Skip();
			}
			else if (char.IsLetter((char)c) || c == '_')
			{
				while (char.IsLetterOrDigit((char)input.LA(1)) || input.LA(1) == '_') input.Consume();
				state.type = IDENTIFIER;
			}
			else if (char.IsDigit((char)c) || (c == '.' && char.IsDigit((char)input.LA(2))))
			{
				// Digits, '.', suffixes and hex digits, and a sign right after an exponent: 0x1F, 1.5e-3, 10UL.
				int prev = 0;
				while (char.IsLetterOrDigit((char)input.LA(1)) || input.LA(1) == '.'
					|| ((input.LA(1) == '+' || input.LA(1) == '-') && (prev == 'e' || prev == 'E')))
				{
					prev = input.LA(1);
					input.Consume();
				}
				state.type = NUMBER;
			}
			else if (c == '"' || c == '\'')
			{
				input.Consume();
				while (input.LA(1) != c && input.LA(1) != '\n' && input.LA(1) != CharStreamConstants.EndOfFile)
				{
					if (input.LA(1) == '\\') input.Consume();
					input.Consume();
				}
				input.Consume();
				state.type = c == '"' ? STRING : CHAR;
			}
			else
			{
				int length = 1;
				foreach (string op in Operators)
				{
					if (op.Length > length && Ahead(op)) length = op.Length;
				}
				for (int i = 0; i < length; i++) input.Consume();
				state.type = OPERATOR;
			}
		}

		private bool Ahead(string text)
		{
			for (int i = 0; i < text.Length; i++)
			{
				if (input.LA(i + 1) != text[i]) return false;
			}
			return true;
		}
	}
}
