namespace BriteLio.SmallBasicCompiler
{
	using System.Collections.Generic;

	internal enum TokenType
	{
		Identifier,
		Number,
		String,
		Operator,
	}

	internal class Token
	{
		public TokenType Type;
		public string Text;
		public int Column;
	}

	/// <summary>
	/// The statement kinds; those up to Goto are named by their keyword.
	/// </summary>
	internal enum StatementKind
	{
		If,
		ElseIf,
		Else,
		EndIf,
		For,
		EndFor,
		While,
		EndWhile,
		Sub,
		EndSub,
		Goto,
		Label,
		Assign,
		Call,
		SubCall,
	}

	/// <summary>
	/// One line of the program. At is the token that errors about the statement point to.
	/// </summary>
	internal class Statement
	{
		public StatementKind Kind;
		public int Line;
		public Token At;
		public string Name;
		public Expression Target;
		public Expression Value;
		public Expression Limit;
		public Expression Step;
	}

	internal enum ExpressionKind
	{
		Literal,
		Variable,
		Array,
		Property,
		Call,
		Negate,
		Group,
		Binary,
	}

	/// <summary>
	/// Text is the literal, the variable, "Object.Member" or the operator. An array access
	/// has the array on the left and the index on the right.
	/// </summary>
	internal class Expression
	{
		public ExpressionKind Kind;
		public string Text;
		public Expression Left;
		public Expression Right;
		public List<Expression> Arguments;
	}
}
