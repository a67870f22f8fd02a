/*
 * Builds filter trees from constants, property reads and singleton operators through static
 * factories, and evaluates them with ExpressionManager, which holds the item under test as its
 * DataContext. Evaluation recurses down the tree: ThisExpression yields the DataContext,
 * PropertyExpression reads a path from it and may pass the value through a function, and each
 * operator's delegate executes its operand expressions and combines the results. Each operator
 * instance is created once by a static field of Expression, and its constructor registers it by
 * OperatorType in Operator's shared buffer. ExpressionManager turns a tree into a predicate for
 * filtering or searching sequences, and inside those predicates any exception during evaluation
 * counts as a non-match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lanlavik.Data.Expressions.Internal;

namespace Lanlavik.Data.Expressions
{
	public abstract class Expression
	{
		// ne pas renommer et mettre les opérateurs logiques en premier pour l'ordre d'instanciation
		private static readonly BinaryOperator _and = new AndOperator();
		/// <summary>
		/// Each field builds the single instance of one operator. Constructing it stores it in
		/// Operator's static buffer under its OperatorType. Every tree built here shares these
		/// instances, so operators must not hold per-evaluation state.
		/// </summary>
		private static readonly BinaryOperator _equals = new EqualsOperator();
		private static readonly BinaryOperator _equalsCaseInsensitive = new EqualsCaseInsensitiveOperator();
		private static readonly BinaryOperator _contains = new ContainsOperator();
		private static readonly BinaryOperator _upperContains = new UpperContainsOperator();
		private static readonly UnaryOperator _not = new NotOperator();
		private static readonly BinaryOperator _or = new OrOperator();
		private static readonly BinaryOperator _startsWith = new StartsWithOperator();
		private static readonly BinaryOperator _notContains = new NotContainsOperator();
		private static readonly BinaryOperator _notEquals = new NotEqualsOperator();
		private static readonly BinaryOperator _endWith = new EndsWithOperator();
		private static readonly BinaryOperator _greaterThan = new GreaterThanOperator();
		private static readonly BinaryOperator _greaterThanOrEqual = new GreaterThanOrEqualOperator();
		private static readonly BinaryOperator _lessThan = new LessThanOperator();
		private static readonly BinaryOperator _lessThanOrEqual = new LessThanOrEqualOperator();
		private static readonly BinaryOperator _isEmpty = new IsEmptyOperator();
  		private static readonly BinaryOperator _isNotEmpty = new IsNotEmptyOperator();
		private static readonly BinaryOperator _belong = new BelongOperator();
		private static readonly BinaryOperator _notBelong = new NotBelongOperator();

		/// <summary>
		/// Only subclasses can be created; callers build trees through the static factories below.
		/// </summary>
		protected Expression() { }

		public static BinaryExpression And(Expression firstOperand, Expression secondOperand)
		{
			return Binary(firstOperand,_and, secondOperand);
		}

		public static BinaryExpression Binary(Expression firstOperand, OperatorType op, Expression secondOperand)
		{
			// The implicit OperatorType-to-Operator conversion goes through OperatorConverter, and
			// the explicit cast then requires a BinaryOperator. If the type maps to a unary
			// operator such as Not, the cast throws InvalidCastException.
			return Binary(firstOperand, (BinaryOperator)(Operator)op, secondOperand);
		}

		private static BinaryExpression Binary(Expression firstOperand, BinaryOperator op, Expression secondOperand)
		{
			return new BinaryExpression(firstOperand, op, secondOperand);
		}

		public static ConstantExpression Constant(object value)
		{
			return new ConstantExpression(value);
		}

		public static BinaryExpression Contains(Expression firstOperand, Expression secondOperand)
		{
			return Binary(firstOperand, _contains, secondOperand);
		}

		/// <summary>
		/// The pattern is wrapped in a ConstantExpression, so it is evaluated the same way for
		/// every item.
		/// </summary>
		public static BinaryExpression Contains(Expression firstOperand, string pattern)
		{
			return Contains(firstOperand, Constant(pattern));
		}

		internal static BinaryExpression UpperContains(Expression firstOperand, Expression secondOperand)
		{
			return Binary(firstOperand, _upperContains, secondOperand);
		}

		public static BinaryExpression Belong(Expression firstOperand, Expression secondOperand)
		{
			return Binary(firstOperand, _belong, secondOperand);
		}

		public static BinaryExpression Belong(Expression firstOperand, string pattern)
		{
			return Belong(firstOperand, Constant(pattern));
		}

		public static BinaryExpression NotBelong(Expression firstOperand, Expression secondOperand)
		{
			return Binary(firstOperand, _notBelong, secondOperand);
		}

		public static BinaryExpression NotBelong(Expression firstOperand, string pattern)
		{
			return NotBelong(firstOperand, Constant(pattern));
		}

		/// <summary>
		/// Because these overloads take Expression parameters, Expression.Equals(a, b) called with
		/// two expressions builds an equality node; it does not compare the two trees.
		/// </summary>
		public static BinaryExpression Equals(Expression firstOperand, Expression secondOperand)
		{
			return Binary(firstOperand, _equals, secondOperand);
		}

		public static BinaryExpression EqualsCaseInsensitive(Expression firstOperand, Expression secondOperand)
		{
			return Binary(firstOperand, _equalsCaseInsensitive, secondOperand);
		}

		public static BinaryExpression Equals(Expression firstOperand, object value)
		{
			return Equals(firstOperand, Constant(value));
		}

		public static UnaryExpression Not(Expression operand)
		{
			return new UnaryExpression(_not, operand);
		}

		public static BinaryExpression Or(Expression firstOperand, Expression secondOperand)
		{
			return Binary(firstOperand, _or, secondOperand);
		}

		/// <summary>
		/// The path is read from whatever the manager's DataContext holds when the tree runs,
		/// because ThisExpression returns that context.
		/// </summary>
		public static PropertyExpression Property(string path)
		{
			return Property(new ThisExpression(), path);
		}

		/// <summary>
		/// The function is applied to the read value only when the manager has no additional
		/// function of its own; see PropertyExpression.ExecuteFunction.
		/// </summary>
		internal static PropertyExpression Property(string path, Func<object, object> function)
		{
			return Property(new ThisExpression(), path, function);
		}

		public static PropertyExpression Property(Expression target, string path)
		{
			return new PropertyExpression(target, path, null);
		}

		internal static PropertyExpression Property(Expression target, string path, Func<object, object> function)
		{
			return new PropertyExpression(target, path, function);
		}

		public static BinaryExpression StartsWith(Expression firstOperand, Expression secondOperand)
		{
			return Binary(firstOperand, _startsWith, secondOperand);
		}

		public static BinaryExpression StartsWith(Expression firstOperand, string pattern)
		{
			return StartsWith(firstOperand, Constant(pattern));
		}

		/// <summary>
		/// Evaluates this node against the manager's current DataContext, recursing into any child
		/// expressions. Predicates convert the root's result with Convert.ToBoolean, so a root
		/// should yield a bool, a parsable string or null.
		/// </summary>
		public abstract object Execute(ExpressionManager manager);

		#region Nested classe: AndOperator

		private class AndOperator : BinaryOperator
		{
			internal AndOperator()
				: base(OperatorType.And, Execute)
			{
			}

			/// <summary>
			/// &amp;&amp; short-circuits, so the second operand is not executed when the first is
			/// false. A null result converts to false, and a string other than "true" or "false"
			/// (any case) throws FormatException.
			/// </summary>
			public static object Execute(ExpressionManager manager, Expression firstOperand, Expression secondOperand)
			{
				return (Convert.ToBoolean(firstOperand.Execute(manager), CultureInfo.InvariantCulture))
					&& (Convert.ToBoolean(secondOperand.Execute(manager), CultureInfo.InvariantCulture));
			}
		}

		#endregion
		#region Nested classe: EqualsOperator

		private class EqualsOperator : BinaryOperator
		{
			internal EqualsOperator()
				: base(OperatorType.Equals, Execute)
			{
			}

			/// <summary>
			/// Example: "007" and 7 both parse as 7.0, so they are equal even though one is a
			/// string. The date step is reached only when at least one side fails numeric parsing.
			/// Both steps parse with the current culture.
			/// </summary>
			private static object Execute(ExpressionManager manager, Expression firstOperand, Expression secondOperand)
			{
				object		firstObject = firstOperand.Execute(manager);
				object		secondObject = secondOperand.Execute(manager);

				if (firstObject == null && secondObject == null)
					return true;

				if (firstObject == null || secondObject == null)
					return false;

				// sur les IG les sentinelles convertissent toutes les valeurs (numériques ou non) en string
				// en conséquence il nous faut faire des conversions pour échapper à ces transformations
				double		d1,
							d2;
				// TryParse without a format provider uses the current culture, so "1.5" and "1,5"
				// may or may not parse depending on it.
				if (double.TryParse(firstObject.ToString(), out d1) && double.TryParse(secondObject.ToString(), out d2))
					return (d1 == d2);

				// NB: on peut comparer deux objets de types différents comme une date et une string

				DateTime	dt1,
							dt2;
				if (DateTime.TryParse(firstObject.ToString(), out dt1) && DateTime.TryParse(secondObject.ToString(), out dt2))
					return (dt1 == dt2);

				// Reached only for values that are neither both numeric nor both dates.
				// Comparer.Default needs an IComparable value, and mismatched types can throw
				// ArgumentException, which Predicate turns into false.
				return (Comparer.Default.Compare(firstObject, secondObject) == 0);
			}
		}

		#endregion
		#region Nested classe: EqualsCaseInsensitiveOperator

		private class EqualsCaseInsensitiveOperator : BinaryOperator
		{
			internal EqualsCaseInsensitiveOperator()
				: base(OperatorType.EqualsCaseInsensitive, Execute)
			{
			}

			/// <summary>
			/// Same steps as Equals; only the final fallback ignores case. Example: "abc" and "ABC"
			/// do not parse as numbers or dates, so CaseInsensitiveComparer returns 0 and the
			/// result is true.
			/// </summary>
			private static object Execute(ExpressionManager manager, Expression firstOperand, Expression secondOperand)
			{
				object		firstObject = firstOperand.Execute(manager);
				object		secondObject = secondOperand.Execute(manager);

				if (firstObject == null && secondObject == null)
					return true;

				if (firstObject == null || secondObject == null)
					return false;

				// sur les IG les sentinelles convertissent toutes les valeurs (numériques ou non) en string
				// en conséquence il nous faut faire des conversions pour échapper à ces transformations
				double d1, d2;
				if (double.TryParse(firstObject.ToString(), out d1) && double.TryParse(secondObject.ToString(), out d2))
					return (d1 == d2);

				// NB: on peut comparer deux objets de types différents comme une date et une string
				DateTime dt1, dt2;
				if (DateTime.TryParse(firstObject.ToString(), out dt1) && DateTime.TryParse(secondObject.ToString(), out dt2))
					return (dt1 == dt2);

				return CaseInsensitiveComparer.Default.Compare(firstObject, secondObject) == 0;
			}
		}

		#endregion
		#region Nested classe: ContainsOperator

		private class ContainsOperator : BinaryOperator
		{
			internal ContainsOperator()
				: base(OperatorType.Contains, Execute)
			{
			}

			/// <summary>
			/// Case- and accent-insensitive substring test: "Café" contains "cafe" because
			/// IgnoreNonSpace drops the accent.
			/// </summary>
			private static object Execute(ExpressionManager manager, Expression firstOperand, Expression secondOperand)
			{
				// Any data context whose runtime type is named NamedObject never matches. A null
				// DataContext throws NullReferenceException here, which Predicate treats as false.
				if (manager.DataContext.GetType().Name.Equals("NamedObject"))
					return false;
				
				string firstObject = Convert.ToString(firstOperand.Execute(manager), System.Threading.Thread.CurrentThread.CurrentCulture);

				// A null or empty source or pattern never matches, so an empty pattern does not
				// select every item.
				if (String.IsNullOrEmpty(firstObject))
					return false;

				string secondObject = Convert.ToString(secondOperand.Execute(manager), System.Threading.Thread.CurrentThread.CurrentCulture);

				if (String.IsNullOrEmpty(secondObject))
					return false;

				return (CultureInfo.InvariantCulture.CompareInfo.IndexOf(firstObject, secondObject, CompareOptions.IgnoreCase|CompareOptions.IgnoreNonSpace) != -1);
			}
		}

		#endregion
		#region Nested classe: UpperContainsOperator

		private class UpperContainsOperator : BinaryOperator
		{
			internal UpperContainsOperator()
				: base(OperatorType.UpperContains, Execute)
			{
			}

			/// <summary>
			/// First tries the same test as Contains. Failing that, it checks whether the pattern's
			/// characters occur in order, not necessarily adjacent, among the source's uppercase
			/// letters, ignoring case.
			/// </summary>
			private static object Execute(ExpressionManager manager, Expression firstOperand, Expression secondOperand)
			{
				if (manager.DataContext.GetType().Name.Equals("NamedObject"))
					return false;

				string FirstCompareValue = Convert.ToString(firstOperand.Execute(manager), System.Threading.Thread.CurrentThread.CurrentCulture);

				if (String.IsNullOrEmpty(FirstCompareValue))
					return false;

				// on extrait les majuscules de la première valeur
				// UpperContainsMethod "PPV-COMP" = "PPVCOMP"

				string ValueForCompare = "";
				// ValueForCompare keeps only the characters Char.IsUpper accepts, so digits and
				// punctuation drop out.
				foreach (char C in FirstCompareValue)
				{
					if (Char.IsUpper(C))
						ValueForCompare += C.ToString();
				}

				string SecondCompareValue = Convert.ToString(secondOperand.Execute(manager), System.Threading.Thread.CurrentThread.CurrentCulture);

				if (String.IsNullOrEmpty(SecondCompareValue))
					return false;

				// on recherche d'abord dans le contains classique
				if (CultureInfo.InvariantCulture.CompareInfo.IndexOf(FirstCompareValue, SecondCompareValue, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) != -1)
					return true;

				// on procède à une recherche parmi les majuscules
				int IndexCompareValue, IndexSearched;
				
				IndexCompareValue = 0;
				IndexSearched = 0;
				// Trace with "PPV-COMP" and "pvm": uppercase letters give "PPVCOMP". P matches p,
				// the second P is skipped, V matches v, C and O are skipped, and M matches m, so
				// IndexSearched reaches 3 and the result is true. Every pattern character consumes
				// one match, so "pvvm" fails because only one V exists.
				while (IndexCompareValue < ValueForCompare.Length)
				{
					if (Char.ToLowerInvariant(ValueForCompare[IndexCompareValue]) == Char.ToLowerInvariant(SecondCompareValue[IndexSearched]))
					{
						IndexSearched++;

						if (IndexSearched == SecondCompareValue.Length)
							return true;
					}
					IndexCompareValue++;
				}
				
				return false;
			}
		}

		#endregion
		#region Nested classe: StartsWithOperator

		private class StartsWithOperator : BinaryOperator
		{
			internal StartsWithOperator()
				: base(OperatorType.StartsWith, Execute)
			{
			}

			/// <summary>
			/// True when the first operand's text begins with the second's, ignoring case and
			/// accents: "Bonjour" starts with "bon".
			/// </summary>
			private static object Execute(ExpressionManager manager, Expression firstOperand, Expression secondOperand)
			{
				if (manager.DataContext.GetType().Name.Equals("NamedObject"))
					return false;

				string StartingString = Convert.ToString(firstOperand.Execute(manager), System.Threading.Thread.CurrentThread.CurrentCulture);

				if (String.IsNullOrEmpty(StartingString))
					return false;

				string ValueForCompare = Convert.ToString(secondOperand.Execute(manager), System.Threading.Thread.CurrentThread.CurrentCulture);

				if (String.IsNullOrEmpty(ValueForCompare))
					return false;

				// IsPrefix takes the source first and the prefix second, so StartingString is the
				// searched text and ValueForCompare is the prefix.
				return CultureInfo.InvariantCulture.CompareInfo.IsPrefix(StartingString, ValueForCompare, CompareOptions.IgnoreCase|CompareOptions.IgnoreNonSpace);
			}
		}

		#endregion

		#region Nested classe: BelongOperator

		private class BelongOperator : BinaryOperator
		{
			internal BelongOperator()
				: base(OperatorType.Belong, Execute)
			{
			}

			/// <summary>
			/// True when the first value equals, by Comparer.Default, any element of the enumerable
			/// produced by the second operand. Unlike Equals there is no numeric or date parsing,
			/// so 7 and "7" are not treated as equal.
			/// </summary>
			static object Execute(ExpressionManager manager, Expression firstOperand, Expression secondOperand)
			{
				if (manager.DataContext.GetType().Name.Equals("NamedObject"))
					return false;

				object FirstExpresionValue = firstOperand.Execute(manager);

				if (String.IsNullOrEmpty(Convert.ToString(FirstExpresionValue, System.Threading.Thread.CurrentThread.CurrentCulture)))
					return false;

				// A second value that is null or not IEnumerable leaves MultipleValues null, and
				// the foreach then throws NullReferenceException. A string second value is
				// enumerated character by character.
				IEnumerable MultipleValues = secondOperand.Execute(manager) as IEnumerable;

				// MultipleValues ne peut jamais être null en théorie car une ExpressionMatrix ne peut pas avoir de valeur null
				foreach (object CurrentValue in MultipleValues)
				{
					if (Comparer.Default.Compare(FirstExpresionValue, CurrentValue) == 0)
						return true;
				}

				return false;
			}
		}

		#endregion
		#region Nested classe: NotBelongOperator

		private class NotBelongOperator : BinaryOperator
		{
			internal NotBelongOperator()
				: base(OperatorType.NotBelong, new Func<ExpressionManager, Expression, Expression, object>(Execute))
			{
			}

			/// <summary>
			/// Mirror of Belong. The NamedObject context and an empty first value still return
			/// false, so such an item satisfies neither Belong nor NotBelong.
			/// </summary>
			static object Execute(ExpressionManager manager, Expression firstOperand, Expression secondOperand)
			{
				if (manager.DataContext.GetType().Name.Equals("NamedObject"))
					return false;

				object FirstExpresionValue = firstOperand.Execute(manager);

				if (String.IsNullOrEmpty(Convert.ToString(FirstExpresionValue, System.Threading.Thread.CurrentThread.CurrentCulture)))
					return false;

				IEnumerable MultipleValues = secondOperand.Execute(manager) as IEnumerable;

				// MultipleValues ne peut jamais être null en théorie car une ExpressionMatrix ne peut pas avoir de valeur null
				foreach (object CurrentValue in MultipleValues)
				{
					if (Comparer.Default.Compare(FirstExpresionValue, CurrentValue) == 0)
						return false;
				}

				return true;
			}
		}

		#endregion
		#region Nested classe: NotOperator

		private class NotOperator : UnaryOperator
		{
			internal NotOperator()
				: base(OperatorType.Not, Execute)
			{
			}

			/// <summary>
			/// A null operand result converts to false, so Not yields true.
			/// </summary>
			static object Execute(ExpressionManager manager, Expression operand)
			{
				return !Convert.ToBoolean(operand.Execute(manager), CultureInfo.InvariantCulture);
			}
		}

		#endregion
		#region Nested classe: OrOperator

		private class OrOperator : BinaryOperator
		{
			internal OrOperator()
				: base(OperatorType.Or, Execute)
			{
			}

			private static object Execute(ExpressionManager manager, Expression firstOperand, Expression secondOperand)
			{
				// || short-circuits, so the second operand is not executed once the first is true.
				return (Convert.ToBoolean(firstOperand.Execute(manager), CultureInfo.InvariantCulture)) || (Convert.ToBoolean(secondOperand.Execute(manager), CultureInfo.InvariantCulture));
			}
		}

		#endregion
		#region Nested class: NotContainsOperator

		private class NotContainsOperator : BinaryOperator
		{
			internal NotContainsOperator()
				: base(OperatorType.NotContains, Execute)
			{
			}

			/// <summary>
			/// Unlike Contains, there is no NamedObject check, and an empty source returns true
			/// while an empty pattern returns false.
			/// </summary>
			private static object Execute(ExpressionManager manager, Expression firstOperand, Expression secondOperand)
			{
				// La chaine contenant doit être non vide
				// → si une propriété d'un item est égale à string.Empty,
				// → on récupère tous les items
				string firstObject = Convert.ToString(firstOperand.Execute(manager), System.Threading.Thread.CurrentThread.CurrentCulture);
				if (String.IsNullOrEmpty(firstObject))
					return true;

				string secondObject = Convert.ToString(secondOperand.Execute(manager), System.Threading.Thread.CurrentThread.CurrentCulture);
				if (String.IsNullOrEmpty(secondObject))
					return false;

				return (CultureInfo.InvariantCulture.CompareInfo.IndexOf(firstObject, secondObject, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) == -1);
			}
		}

		#endregion
		#region Nested classe: IsEmptyOperator

		private class IsEmptyOperator : BinaryOperator
		{
			internal IsEmptyOperator()
				: base(OperatorType.IsEmpty, Execute)
			{
			}

			/// <summary>
			/// Only the first operand is executed; the second is ignored. The string form of
			/// Guid.Empty counts as empty, so an unset Guid property matches just like null or "".
			/// </summary>
			private static object Execute(ExpressionManager manager, Expression firstOperand, Expression secondOperand)
			{
				string firstObject = Convert.ToString(firstOperand.Execute(manager), System.Threading.Thread.CurrentThread.CurrentCulture);
				Guid guidVal = Guid.Empty;
				if (string.Equals(guidVal.ToString(), firstObject))
				{
					return true;
				}
				return String.IsNullOrEmpty(firstObject);
			}
		}

		#endregion
		#region Nested classe: NotEqualsOperator

		private class NotEqualsOperator : BinaryOperator
		{
			internal NotEqualsOperator()
				: base(OperatorType.NotEquals, Execute)
			{
			}

			/// <summary>
			/// Compares the raw values with Comparer.Default, without the null, numeric and date
			/// handling of Equals. Both "07" and "7" parse to 7, so Equals is true, yet their
			/// string comparison is non-zero, so NotEquals is also true. Null sorts before any
			/// value, so two nulls count as equal.
			/// </summary>
			private static object Execute(ExpressionManager manager, Expression firstOperand, Expression secondOperand)
			{
				return Comparer.Default.Compare(firstOperand.Execute(manager), secondOperand.Execute(manager)) != 0;
			}
		}

		#endregion
		#region Nested classe: EndsWithOperator

		private class EndsWithOperator : BinaryOperator
		{
			internal EndsWithOperator()
				: base(OperatorType.EndsWith, Execute)
			{
			}

			private static object Execute(ExpressionManager manager, Expression firstOperand, Expression secondOperand)
			{
				string firstObject = Convert.ToString(firstOperand.Execute(manager), System.Threading.Thread.CurrentThread.CurrentCulture);
				if (String.IsNullOrEmpty(firstObject))
					return false;

				string secondObject = Convert.ToString(secondOperand.Execute(manager), System.Threading.Thread.CurrentThread.CurrentCulture);
				if (String.IsNullOrEmpty(secondObject))
					return false;

				// Case- and accent-insensitive suffix test; empty text on either side never
				// matches.
				return CultureInfo.InvariantCulture.CompareInfo.IsSuffix(firstObject, secondObject, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace);
			}
		}

		#endregion
		#region Nested classe: GreaterThanOperator

		private class GreaterThanOperator : BinaryOperator
		{
			internal GreaterThanOperator()
				: base(OperatorType.GreaterThan, Execute)
			{
			}

			/// <summary>
			/// Example: "10" and "9" parse as numbers, so 10 &gt; 9 is true, where a string
			/// comparison would say false. Values that are neither both numeric nor both dates
			/// always give false; they are never compared as text.
			/// </summary>
			private static object Execute(ExpressionManager manager, Expression firstOperand, Expression secondOperand)
			{
				object firstObject = firstOperand.Execute(manager);
				object secondObject = secondOperand.Execute(manager);

				if (firstObject == null || secondObject == null)
					return false;

				// sur les IG les sentinelles convertissent toutes les valeurs (numériques ou non) en string
				// en conséquence il nous faut faire des conversions pour échapper à ces transformations
				double d1, d2;
				if (double.TryParse(firstObject.ToString(), out d1) && double.TryParse(secondObject.ToString(), out d2))
					return (d1 > d2);

				// NB: on peut comparer deux objets de types différents comme une date et une string
				DateTime dt1, dt2;
				if (DateTime.TryParse(firstObject.ToString(), out dt1) && DateTime.TryParse(secondObject.ToString(), out dt2))
					return (dt1 > dt2);

				return false;
			}
		}

		#endregion

		#region Nested classe: GreaterThanOrEqualOperator

		private class GreaterThanOrEqualOperator : BinaryOperator
		{
			internal GreaterThanOrEqualOperator()
				: base(OperatorType.GreaterThanOrEqual, Execute)
			{
			}

			/// <summary>
			/// Same steps as GreaterThan, using &gt;=. A null operand gives false, even when both
			/// are null.
			/// </summary>
			private static object Execute(ExpressionManager manager, Expression firstOperand, Expression secondOperand)
			{
				object firstObject = firstOperand.Execute(manager);
				object secondObject = secondOperand.Execute(manager);

				if (firstObject == null || secondObject == null)
					return false;

				// sur les IG les sentinelles convertissent toutes les valeurs (numériques ou non) en string
				// en conséquence il nous faut faire des conversions pour échapper à ces transformations
				double d1, d2;
				if (double.TryParse(firstObject.ToString(), out d1) && double.TryParse(secondObject.ToString(), out d2))
					return (d1 >= d2);

				// NB: on peut comparer deux objets de types différents comme une date et une string
				DateTime dt1, dt2;
				if (DateTime.TryParse(firstObject.ToString(), out dt1) && DateTime.TryParse(secondObject.ToString(), out dt2))
					return (dt1 >= dt2);

				return false;
			}
		}

		#endregion
		#region Nested classe: LessThanOperator

		private class LessThanOperator : BinaryOperator
		{
			internal LessThanOperator()
				: base(OperatorType.LessThan, Execute)
			{
			}

			/// <summary>
			/// Same steps as GreaterThan with &lt;; text that parses as neither numbers nor dates
			/// yields false.
			/// </summary>
			private static object Execute(ExpressionManager manager, Expression firstOperand, Expression secondOperand)
			{
				object firstObject = firstOperand.Execute(manager);
				object secondObject = secondOperand.Execute(manager);

				if (firstObject == null || secondObject == null)
					return false;

				// sur les IG les sentinelles convertissent toutes les valeurs (numériques ou non) en string
				// en conséquence il nous faut faire des conversions pour échapper à ces transformations
				double d1, d2;
				if (double.TryParse(firstObject.ToString(), out d1) && double.TryParse(secondObject.ToString(), out d2))
					return (d1 < d2);

				// NB: on peut comparer deux objets de types différents comme une date et une string
				DateTime dt1, dt2;
				if (DateTime.TryParse(firstObject.ToString(), out dt1) && DateTime.TryParse(secondObject.ToString(), out dt2))
					return (dt1 < dt2);

				return false;
			}
		}

		#endregion

		#region Nested classe: LessThanOrEqualOperator

		private class LessThanOrEqualOperator : BinaryOperator
		{
			internal LessThanOrEqualOperator()
				: base(OperatorType.LessThanOrEqual, Execute)
			{
			}

			/// <summary>
			/// Same steps as GreaterThan with &lt;=, so two equal non-numeric, non-date strings
			/// still give false.
			/// </summary>
			private static object Execute(ExpressionManager manager, Expression firstOperand, Expression secondOperand)
			{
				object firstObject = firstOperand.Execute(manager);
				object secondObject = secondOperand.Execute(manager);

				if (firstObject == null || secondObject == null)
					return false;

				// sur les IG les sentinelles convertissent toutes les valeurs (numériques ou non) en string
				// en conséquence il nous faut faire des conversions pour échapper à ces transformations
				double d1, d2;
				if (double.TryParse(firstObject.ToString(), out d1) && double.TryParse(secondObject.ToString(), out d2))
					return (d1 <= d2);

				// NB: on peut comparer deux objets de types différents comme une date et une string
				DateTime dt1, dt2;
				if (DateTime.TryParse(firstObject.ToString(), out dt1) && DateTime.TryParse(secondObject.ToString(), out dt2))
					return (dt1 <= dt2);

				return false;
			}
		}

		#endregion

		#region Nested classe: IsNotEmptyOperator

		private class IsNotEmptyOperator : BinaryOperator
		{
			internal IsNotEmptyOperator()
				: base(OperatorType.IsNotEmpty, Execute)
			{
			}

			/// <summary>
			/// Exact negation of IsEmpty: null, "" and the Guid.Empty text give false, and the
			/// second operand is never executed.
			/// </summary>
			private static object Execute(ExpressionManager manager, Expression firstOperand, Expression secondOperand)
			{
				string firstObject = Convert.ToString(firstOperand.Execute(manager), System.Threading.Thread.CurrentThread.CurrentCulture);
				Guid guidVal = Guid.Empty;
				if (string.Equals(guidVal.ToString(), firstObject))
				{
					return false;
				}
				return !String.IsNullOrEmpty(firstObject);
			}
		}

		#endregion
	}

	/// <summary>
	/// Carries the state of one evaluation: the item under test, the root expression, and an
	/// optional function that PropertyExpression applies to property values. The same instance is
	/// reused for every item a predicate sees.
	/// </summary>
	public class ExpressionManager
	{
		public object DataContext { get; set; }

		public Expression Expression { get; set; }

		/// <summary>
		/// Private constructor to force use of Factory-methods
		/// HPQC80762
		/// </summary>
		private ExpressionManager() { }

		/// <summary>
		/// Used only when ExpressionFunctionParameters is also set; it then replaces the
		/// per-property function of every PropertyExpression in the tree.
		/// </summary>
		public Func<ExpressionFunctionParametersBase, object> ExpressionAdditionalFunction { get; set; }
	
		public ExpressionFunctionParametersBase ExpressionFunctionParameters { get; set; }

		/// <summary>
		/// Expression must be set beforehand; the static factories below always set it.
		/// </summary>
		private object Execute()
		{
			return Expression.Execute(this);
		}

		/// <summary>
		/// Evaluates once against a single object. Unlike the predicates, exceptions are not caught
		/// here.
		/// </summary>
		public static object Execute(Expression expression, object dataContext)
		{
			return new ExpressionManager {DataContext = dataContext, Expression = expression}.Execute();
		}

		/// <summary>
		/// Overwrites DataContext before each evaluation, so the predicate always tests the item it
		/// was given. Any exception and a null result both yield false, so a faulty tree silently
		/// excludes every item.
		/// </summary>
		private bool Predicate<T>(T item)
		{
			try
			{
				this.DataContext = item;
				return Convert.ToBoolean(Execute(), CultureInfo.InvariantCulture);
			}
			catch
			{
			}

			return false;
		}

		/// <summary>
		/// Where is lazy: the tree runs only while the result is enumerated, and exceptions thrown
		/// by the source itself are not caught.
		/// </summary>
		public static IEnumerable<T> Filter<T>(IEnumerable<T> source, Expression expression)
		{
			ExpressionManager manager = new ExpressionManager { Expression = expression };

			return System.Linq.Enumerable.Where<T>(source, manager.Predicate<T>);
		}

		/// <summary>
		/// The returned delegate keeps one manager alive, and each call overwrites that manager's
		/// DataContext.
		/// </summary>
		public static Predicate<T> GetPredicate<T>(Expression expression)
		{
			ExpressionManager manager = new ExpressionManager { Expression = expression };

			return manager.Predicate<T>;
		}

		/// <summary>
		/// Retourne la predicate pour le filtre
		/// </summary>
		/// <typeparam name="T">Type concerné</typeparam>
		/// <param name="additionalFunction">Fonction appelée dans la gestion des Expressions pour ajouter du logique</param>
		/// <param name="parameters">paramètres envoyés à la fonction</param>
		/// <returns>Predicate pour la méthode Linq Where</returns>
		public static Predicate<T> GetPredicate<T>(Expression expression, Func<ExpressionFunctionParametersBase, object> additionalFunction, ExpressionFunctionParametersBase parameters)
		{
			ExpressionManager manager = new ExpressionManager { Expression = expression, ExpressionAdditionalFunction = additionalFunction, ExpressionFunctionParameters = parameters};

			return manager.Predicate<T>;
		}

		public static T Search<T>(IEnumerable<T> source, T startItem, Expression expression)
		{
			return Search<T>(source, startItem, expression, Query.SearchOrientation.TopToBottom, null, null);			
		}

		public static T Search<T>(IEnumerable<T> source, T startItem, Expression expression, Query.SearchOrientation orientation)
		{
			return Search<T>(source, startItem, expression, orientation, null, null);			
		}

		/// <summary>
		/// Returns the first match after startItem for forward orientations, or the last match
		/// before it for backward ones. startItem is located with its own Equals. A null startItem
		/// searches the whole source. An orientation not listed in the switch leaves the result at
		/// default(T).
		/// </summary>
		public static T Search<T>(IEnumerable<T> source, T startItem, Expression expression, Query.SearchOrientation orientation, Func<ExpressionFunctionParametersBase, object> expressionFunction, ExpressionFunctionParametersBase functionParameters)
		{
			try
			{
				T foundItem = default(T);

				switch (orientation)
				{
					case Query.SearchOrientation.Undefined:
					case Query.SearchOrientation.LeftToRight:
					case Query.SearchOrientation.TopToBottom:
						if (startItem != null)
						{
							bool found = false;
							// Skips items up to and including the first one equal to startItem.
							// Trace [a, b, c] with start b: a is skipped, b sets found and is
							// skipped, and c stops the skipping, so the search starts at c. If
							// startItem is absent, every item is skipped and the result is
							// default(T).
							source = System.Linq.Enumerable.SkipWhile(source, item =>
							{
								if (found)
									return false;
								found = startItem.Equals(item);
								return true;
							});
						}
						var manager = new ExpressionManager() { Expression = expression, ExpressionAdditionalFunction = expressionFunction, ExpressionFunctionParameters = functionParameters};
						foundItem = System.Linq.Enumerable.FirstOrDefault(source, manager.Predicate);
						break;

					case Query.SearchOrientation.RightToLeft:
					case Query.SearchOrientation.BottomToTop:

						if (startItem != null)
						{
							bool found = false;
							// Takes only the items before the first one equal to startItem: [a, b,
							// c] with start b keeps [a]. If startItem is absent, the whole source
							// is kept, unlike the forward case.
							source = System.Linq.Enumerable.TakeWhile(source, item =>
							{
								found = startItem.Equals(item);
								if (found)
									return false;
								return true;
							});
						}
						var manager1 = new ExpressionManager() { Expression = expression, ExpressionAdditionalFunction = expressionFunction, ExpressionFunctionParameters = functionParameters};
						// LastOrDefault over the items before startItem returns the match closest
						// to it.
						foundItem = System.Linq.Enumerable.LastOrDefault(source, manager1.Predicate);
						break;
				}

				return foundItem;
			}
			catch (InvalidOperationException)
			{
				// Exception thrown by IEnumerable implementation (usually Connector providers build both Query and IEnumerable out of the same BackendObject)
				// We defend ourselves to keep the application stable. We expect other types of (more serious) Exceptions to be thrown by the backend.
				// instead of an InvalidOperationException
				return default(T);
			}
		}

		public static System.Collections.IEnumerable Filter(System.Collections.IEnumerable source, Expression expression)
		{
			// The identity Select only turns the cast sequence into an IEnumerable<object>;
			// evaluation stays lazy as in the generic Filter.
			return Filter<object>(source.Cast<object>().Select(item => item), expression);
		}

		public static object Search(System.Collections.IEnumerable source, object startItem, Expression expression)
		{
			// Always searches top to bottom, starting after startItem when it is not null.
			return Search<object>(source.Cast<object>().Select(item => item), startItem, expression);
		}
	}

	/// <summary>
	/// Applies a one-operand operator. The operand is passed unevaluated, so the operator decides
	/// whether and when to execute it.
	/// </summary>
	public class UnaryExpression : Expression
	{
		private readonly Expression		_operand;
		private readonly UnaryOperator	_operator;
		
		internal UnaryExpression(UnaryOperator op, Expression operand)
		{
			_operand = operand;
			_operator = op;
		}

		public override object Execute(ExpressionManager manager)
		{
			return _operator.Operation(manager, _operand);
		}
	}

	/// <summary>
	/// PropertyExpression uses an instance only when it is a PropertyExpressionFunctionParameters;
	/// other subclasses disable the additional function.
	/// </summary>
	public class ExpressionFunctionParametersBase
	{
	}

	public class PropertyExpressionFunctionParameters : ExpressionFunctionParametersBase
	{
		/// <summary>
		/// Receives the raw property value just before the additional function is called, and is
		/// overwritten on every property read.
		/// </summary>
		public Object Property { get; set; }
	}

	/// <summary>
	/// Root of every property path created without an explicit target; it yields the item currently
	/// under test.
	/// </summary>
	internal class ThisExpression : Expression
	{
		internal ThisExpression()
		{
		}

		public override object Execute(ExpressionManager manager)
		{
			return manager.DataContext;
		}
	}

	public class PropertyExpression : Expression
	{
		private Expression _targetExpression;
		private readonly string _propertyPath;
	    /// <summary>
	    /// Set at each Execute so that ExecuteFunction can reach the manager's function. The node
	    /// therefore holds on to the last manager that ran it.
	    /// </summary>
	    private ExpressionManager _manager;
		private readonly Func<object, object> _function;

		internal PropertyExpression(Expression targetExpression, string propertyPath, Func<object, object> function)
		{
			this._targetExpression = targetExpression;
			this._propertyPath = propertyPath;
			this._function = function;
		}

	    public override object Execute(ExpressionManager manager)
		{
		    _manager = manager;
			object target = _targetExpression.Execute(manager);
			// A null target returns null without calling any function.
			if (target == null)
				return null;

			// A null value is still passed through ExecuteFunction, so the functions must accept
			// null.
			object value = PropertyUtils.GetValueProperty(target, _propertyPath);
			return ExecuteFunction(value);
		}

    	/// <summary>
    	/// The manager's function takes precedence over the per-property one. If the manager has a
    	/// function but its parameters are not PropertyExpressionFunctionParameters, the value is
    	/// returned unchanged, and the per-property function is skipped as well because of the
    	/// else-if.
    	/// </summary>
    	private object ExecuteFunction(object value)
		{
			// utiliser la fonction additionnelle si elle existe
			if (ManagerHasFunction())
			{
				PropertyExpressionFunctionParameters parameters = _manager.ExpressionFunctionParameters as PropertyExpressionFunctionParameters;
				if (parameters != null)
				{
					parameters.Property = value;

					// appeler la fonction et stocker la valeur de retour.
					value = _manager.ExpressionAdditionalFunction(parameters);
				}
			}
				// sinon utiliser la fonction passée à la création de la property
			else if (this._function != null)
			{
				value = _function(value);
			}

			return value;
		}

        /// <summary>
        /// Both members must be set; a function without parameters falls back to the per-property
        /// function.
        /// </summary>
        private bool ManagerHasFunction()
		{
            return ((_manager.ExpressionAdditionalFunction != null) && (_manager.ExpressionFunctionParameters != null));
		}
	}

	static class PropertyUtils
	{
		/// <summary>
		/// Reads the path through Lanlavik.Reflection.PropertyUtils. When that read reports failure
		/// and the target is an EditableAdapterBase, it retries on the adapter's Entity. After two
		/// failures, the result is whatever the last attempt left in its out parameter.
		/// </summary>
		public static object GetValueProperty(object target, string path)
		{
			if (target == null)
				return null;
			object result;
			if (!Lanlavik.Reflection.PropertyUtils.GetValueProperty(target, path, out result) && target is EditableAdapterBase)
				Lanlavik.Reflection.PropertyUtils.GetValueProperty((target as EditableAdapterBase).Entity, path, out result);
			return result;
		}
	}
}
