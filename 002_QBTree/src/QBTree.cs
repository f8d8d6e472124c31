/*
 * Holds an in-memory tree of parsed code: plain statements, functions, variables, and compound
 * FOR, IF and WHILE statements. Statements link into a two-way chain through their next and
 * previous references, and each points back to an untyped owner. Compound statements keep their
 * nested bodies in ArrayLists. Disposal runs downward: each compound statement disposes every
 * non-null child, clears its lists, then calls the base Dispose. The base Dispose clears the
 * parameters and disposes the return variable.
 */
using System;
using System.Collections;

namespace QBTree
{
	/// <summary>
	/// Base node for every statement kind; the constructor starts Params as an empty list, so
	/// callers can add to it without a null check.
	/// </summary>
	public class CLSStatement : IDisposable
	{
		public string _KeyWord;

		public string _FunctionName;

		public ArrayList _Params;

		public CLSVariable _ReturnVal;

		public string _Expression;

		/// <summary>
		/// Next and previous links are plain references with no checks, so whoever inserts or
		/// removes a statement must update both neighbours.
		/// </summary>
		public CLSStatement _NextStatement;

		public CLSStatement _PrevStatement;

		/// <summary>
		/// Typed as object, so any container, such as a function or a compound statement, can be
		/// recorded here.
		/// </summary>
		public object _Owner;

		public string _Code;

		public int _LineNo;

		public int _ID;

		public bool _IsPause;

		public string KeyWord
		{
			get
			{
				return _KeyWord;
			}
			set
			{
				_KeyWord = value;
			}
		}

		public string FunctionName
		{
			get
			{
				return _FunctionName;
			}
			set
			{
				_FunctionName = value;
			}
		}

		public ArrayList Params
		{
			get
			{
				return _Params;
			}
			set
			{
				_Params = value;
			}
		}

		public CLSVariable ReturnVal
		{
			get
			{
				return _ReturnVal;
			}
			set
			{
				_ReturnVal = value;
			}
		}

		public string Expression
		{
			get
			{
				return _Expression;
			}
			set
			{
				_Expression = value;
			}
		}

		public CLSStatement NextStatement
		{
			get
			{
				return _NextStatement;
			}
			set
			{
				_NextStatement = value;
			}
		}

		public CLSStatement PrevStatement
		{
			get
			{
				return _PrevStatement;
			}
			set
			{
				_PrevStatement = value;
			}
		}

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

		public string Code
		{
			get
			{
				return _Code;
			}
			set
			{
				_Code = value;
			}
		}

		public int LineNo
		{
			get
			{
				return _LineNo;
			}
			set
			{
				_LineNo = value;
			}
		}

		public int ID
		{
			get
			{
				return _ID;
			}
			set
			{
				_ID = value;
			}
		}

		public bool IsPause
		{
			get
			{
				return _IsPause;
			}
			set
			{
				_IsPause = value;
			}
		}

		public CLSStatement()
		{
			_Params = new ArrayList();
		}

		/// <summary>
		/// Only clears Params and does not dispose its items; only the return variable is disposed.
		/// Subclasses override this, dispose their own bodies first, and then call it.
		/// </summary>
		public virtual void Dispose()
		{
			if (_Params != null)
			{
				_Params.Clear();
			}
			if (_ReturnVal != null)
			{
				_ReturnVal.Dispose();
			}
		}
	}

	public class CLSForState : CLSStatement, IDisposable
	{
		public ArrayList _forPart;

		private int _Step;

		public ArrayList forPart
		{
			get
			{
				return _forPart;
			}
			set
			{
				_forPart = value;
			}
		}

		public int Step
		{
			get
			{
				return _Step;
			}
			set
			{
				_Step = value;
			}
		}

		public CLSForState()
		{
			_forPart = new ArrayList();
			// Defaults to 1 so a loop with no explicit step counts upward by one.
			_Step = 1;
		}

		public override void Dispose()
		{
			// Every non-null item must be a CLSStatement, or the cast throws InvalidCastException.
			// Unlike the IF and WHILE versions, this loop does not check the list itself for null.
			foreach (object item in _forPart)
			{
				if (item != null)
				{
					((CLSStatement)item).Dispose();
				}
			}
			_forPart.Clear();
			base.Dispose();
		}
	}

	public class CLSFunction : IDisposable
	{
		public string _funName;

		public ArrayList _Statements;

		public ArrayList _Various;

		public ArrayList _Args;

		public CLSVariable _RetVal;

		public string funName
		{
			get
			{
				return _funName;
			}
			set
			{
				_funName = value;
			}
		}

		public ArrayList Statements
		{
			get
			{
				return _Statements;
			}
			set
			{
				_Statements = value;
			}
		}

		public ArrayList Various
		{
			get
			{
				return _Various;
			}
			set
			{
				_Various = value;
			}
		}

		public ArrayList Args
		{
			get
			{
				return _Args;
			}
			set
			{
				_Args = value;
			}
		}

		public CLSVariable RetVal
		{
			get
			{
				return _RetVal;
			}
			set
			{
				_RetVal = value;
			}
		}

		/// <summary>
		/// Assigns through the property setters, so the three lists start out empty rather than
		/// null.
		/// </summary>
		public CLSFunction()
		{
			Statements = new ArrayList();
			Various = new ArrayList();
			Args = new ArrayList();
		}

		/// <summary>
		/// Only empties the three lists; the statements, variables and RetVal they referenced are
		/// not disposed here.
		/// </summary>
		public void Dispose()
		{
			if (_Statements != null)
			{
				_Statements.Clear();
			}
			if (_Various != null)
			{
				_Various.Clear();
			}
			if (_Args != null)
			{
				_Args.Clear();
			}
		}
	}

	public class CLSIFState : CLSStatement, IDisposable
	{
		/// <summary>
		/// Statements run when the condition holds; ElseParts holds the alternative branch. Both
		/// lists start out empty.
		/// </summary>
		public ArrayList _TureParts;

		public ArrayList _ElseParts;

		public ArrayList TureParts
		{
			get
			{
				return _TureParts;
			}
			set
			{
				_TureParts = value;
			}
		}

		public ArrayList ElseParts
		{
			get
			{
				return _ElseParts;
			}
			set
			{
				_ElseParts = value;
			}
		}

		public CLSIFState()
		{
			_TureParts = new ArrayList();
			_ElseParts = new ArrayList();
		}

		public override void Dispose()
		{
			if (_TureParts != null)
			{
				foreach (object item in _TureParts)
				{
					if (item != null)
					{
						((CLSStatement)item).Dispose();
					}
				}
				_TureParts.Clear();
			}
			if (_ElseParts != null)
			{
				foreach (object item in _ElseParts)
				{
					if (item != null)
					{
						((CLSStatement)item).Dispose();
					}
				}
				_ElseParts.Clear();
			}
			base.Dispose();
		}
	}

	public class CLSVariable : IDisposable
	{
		/// <summary>
		/// Private snapshot that Init copies back into _Value; it is set by the three-argument
		/// constructor or by SetStartValue.
		/// </summary>
		private object StartValue;

		public string _Name;

		public object _Value;

		public EnumDataType _Type;

		private int _Max;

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

		public object Value
		{
			get
			{
				return _Value;
			}
			set
			{
				_Value = value;
			}
		}

		public EnumDataType Type
		{
			get
			{
				return _Type;
			}
			set
			{
				_Type = value;
			}
		}

		public int Max
		{
			get
			{
				return _Max;
			}
			set
			{
				_Max = value;
			}
		}

		public CLSVariable()
		{
			// Only the type is set here, so StartValue stays null and Init clears Value until
			// SetStartValue is called.
			_Type = EnumDataType.Integer;
		}

		public CLSVariable(string _Name, EnumDataType _Type, object _Value)
		{
			this._Name = _Name;
			this._Type = _Type;
			this._Value = _Value;
			// Example: new CLSVariable("i", Integer, 0) followed by Value = 5 and then Init()
			// leaves Value at 0 again.
			StartValue = _Value;
		}

		public void SetStartValue(object Value)
		{
			StartValue = Value;
		}

		public void Init()
        {
            // Resets the current value to the stored start value.
            _Value = StartValue;
        }

        /// <summary>
        /// Does nothing, but CLSStatement.Dispose still calls it on the return variable.
        /// </summary>
        public void Dispose()
        {
        }
	}

	public class CLSWhileState : CLSStatement, IDisposable
	{
		public ArrayList _whileParts;

		public ArrayList whileParts
		{
			get
			{
				return _whileParts;
			}
			set
			{
				_whileParts = value;
			}
		}

		public CLSWhileState()
		{
			_whileParts = new ArrayList();
		}

		public override void Dispose()
		{
			if (_whileParts != null)
			{
				foreach (object item in _whileParts)
				{
					if (item != null)
					{
						((CLSStatement)item).Dispose();
					}
				}
				_whileParts.Clear();
			}
			// Runs after the body statements are disposed so the base can release Params and the
			// return variable last.
			base.Dispose();
		}
	}
}
