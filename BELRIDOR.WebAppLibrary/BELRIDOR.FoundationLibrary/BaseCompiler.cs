/*
 * Finds {{name}} and [[name]] placeholders in text and replaces them with values from a chain of
 * variable sources that ends in a fixed set of built-in defaults. ResolveVariables walks the
 * matches of _mUsedRegex and sends each unwrapped name through LookupVariable. LookupVariable asks
 * each entry of VariableSources in list order and falls back to LookupDefaultVariable. Exclude
 * decides whether a node carrying a condition list is dropped, using the compiler's include and
 * exclude lists. EnumerateVariables yields each match with its owner and placeholder kind, so
 * callers can visit placeholders without replacing them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq.Expressions;
using System.Reflection;

namespace BELRIDOR.FoundationLibrary
{
	public abstract class BaseCompiler : Controller
	{
		#region Private Regex Replacements: _mAllRegex, _mCompileTimeRegex, _mRuntimeTimeRegex

		/*
		 Runtime variables have the form {{variable}} indicating the expression be replaced at runtime with the variable.
		 Compiletime variables have the form [[variable]] and get replaced at compile time like a macro.
		 */
		protected Regex _mAllRegex = new Regex(@"\{\{[^\{^\}]+\}\}|\[\[[^\[^\]]+\]\]");
		protected Regex _mCompileTimeRegex = new Regex(@"\[\[[^\[^\]]+\]\]");
		protected Regex _mRuntimeTimeRegex = new Regex(@"\{\{[^\{^\}]+\}\}");
		/// <summary>
		/// Must be assigned before ResolveVariables or EnumerateVariables is called, since both
		/// match against it directly.
		/// </summary>
		protected Regex _mUsedRegex;

		protected Stack<object> _mValueStack = new Stack<object>();

		#endregion

		#region Private Data Members

		private List<IVariableSource> _mVariableSources;
		private CompileMode _mMode;
		private VariableConversion _mConversion;
		private ConditionList _mExcludeConditions;
		private ConditionList _mIncludeConditions;
		private bool _mAutoPrefixConditionBlocks;
		#endregion

		#region Public Properties: VariableSources, Mode, ExcludeConditions, IncludeConditions

		public List<IVariableSource> VariableSources
		{
			get
			{
				return _mVariableSources;
			}
			set
			{
				_mVariableSources = value;
			}
		}

		public CompileMode Mode
		{
			get
			{
				return _mMode;
			}
			set
			{
				_mMode = value;
			}
		}

		public VariableConversion Conversion
		{
			get
			{
				return _mConversion;
			}
			set
			{
				_mConversion = value;
			}
		}

		public ConditionList ExcludeConditions
		{
			get { return _mExcludeConditions; }
			set { _mExcludeConditions = value; }
		}

		public ConditionList IncludeConditions
		{
			get { return _mIncludeConditions; }
			set { _mIncludeConditions = value; }
		}

		public bool AutoPrefixConditionBlocks
		{
			get { return _mAutoPrefixConditionBlocks; }
			set { _mAutoPrefixConditionBlocks = value; }
		}

		#endregion

		/// <summary>
		/// Abstract base class used by other compilers.
		/// </summary>
		public BaseCompiler()
			: this(null)
		{
		}

		/// <summary>
		/// Sets a Runtime mode and empty condition lists, so Exclude can read their Count without a
		/// null check; a null array adds no sources.
		/// </summary>
		public BaseCompiler(params IVariableSource[] src)
		{
			this.Mode = CompileMode.Runtime;
			this._mVariableSources = new List<IVariableSource>();
			if (src != null)
				this._mVariableSources.AddRange(src);

			this.ExcludeConditions = new ConditionList();
			this.IncludeConditions = new ConditionList();
		}

		#region Includes & Exclusions

		/// <summary>
		/// Include and exclude tests are exact set checks without case, and either one alone can
		/// exclude. For example, with Include {A} and a node list {A,B}, B is missing from Include,
		/// so the result is true; with only Exclude {B} and a node list {C}, the result is false.
		/// </summary>
		public virtual bool Exclude(ConditionList clist)
		{
			// A node with no conditions is never excluded, whatever the lists hold.
			if (clist == null || clist.Count == 0)
				return false;

			if (this.IncludeConditions.Count > 0)
			{
				foreach (string cond in clist)
				{
					if (!this.IncludeConditions.ContainsNoCase(cond))
					{
						// This node has a condition that isn't in the Include conditions, so it's automatically
						// been precluded from proceeding.
						return true;
					}
				}
			}

			if (this.ExcludeConditions.Count > 0)
			{
				foreach (string cond in clist)
				{
					if (this.ExcludeConditions.ContainsNoCase(cond))
					{
						// This node has a condition that is also in the exclude collection, so it
						// needs to be precluded
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the rewritten string if at least one substitution happened, or null otherwise.
		/// Names that no source knows are left in place as they were.
		/// </summary>
		public virtual object ResolveVariables(string input)
		{
			int Resolved = 0;
			if (input.Contains("{}")) // --> {} is a blank string
			{
				input = input.Replace("{}", "");
				Resolved++;
			}

			// The matches come from the string as it was before the loop, so replacing text inside
			// the loop does not disturb the iteration. String.Replace swaps every copy of the
			// placeholder at once. For example, "{{v}}-{{v}}" with v resolving to "1" becomes
			// "1-1" on the first match, and the second match still counts as resolved.
			for (Match s = this._mUsedRegex.Match(input); s.Success; s = s.NextMatch())
			{
				string variable = s.Value;
				variable = variable.Unwrap(2); // --> unwraps the {{}} or [[]]

				object tmp = this.LookupVariable(variable);
				if (tmp != null)
				{
					// Non-string values such as the expiration date or the trial flag are turned
					// into text before they are put into the string.
					string val = Value.GetStringValue(tmp, "");
					Resolved++;
					input = input.Replace(s.Value, val);
				}
			}

			if (Resolved > 0)
			{
				return input;
			}
			else return null;
		}

		public class VariableOwner
		{
			private object _mObject;
			private PropertyInfo _mProperty;

			public object Object
			{
				get { return _mObject; }
				set { _mObject = value; }
			}

			public PropertyInfo Property
			{
				get { return _mProperty; }
				set { _mProperty = value; }
			}

			public VariableOwner(object node, PropertyInfo c)
			{
				Object = node;
				Property = c;
			}
		}

		public class VariableInstance
		{
			private Match _mMatch;
			private object _mObject;
			private string _mVariable;
			private VariableType _mType;

			public Match Match
			{
				get { return _mMatch; }
				set { _mMatch = value; }
			}

			public object Object
			{
				get { return _mObject; }
				set { _mObject = value; }
			}

			public string Variable
			{
				get { return _mVariable; }
				set { _mVariable = value; }
			}

			public VariableType Type
			{
				get { return _mType; }
				set { _mType = value; }
			}

			/// <summary>
			/// Assumes m came from one of the placeholder regexes, so its first character is '{' or
			/// '['; any other first character also counts as Compiletime.
			/// </summary>
			public VariableInstance(object node, Match m)
			{
				Match = m;
				Object = node;
				Variable = m.Value.Unwrap(2);
				if (m.Value[0] == '{')
					Type = VariableType.Runtime;
				else
					Type = VariableType.Compiletime;
			}
		}

		public IEnumerable<VariableInstance> EnumerateVariables(object node, string input)
		{
			for (Match s = this._mUsedRegex.Match(input); s.Success; s = s.NextMatch())
			{
				yield return new VariableInstance(node, s);
			}
		}

		public class ConditionInstance
		{
			private object _mObject;
			private string _mCondition;

			public object Object
			{
				get { return _mObject; }
				set { _mObject = value; }
			}

			public string Condition
			{
				get { return _mCondition; }
				set { _mCondition = value; }
			}

			public ConditionInstance(object node, string c)
			{
				Object = node;
				Condition = c;
			}
		}

		#endregion

		#region Default Variables: (Company, Company WebSite, CompanyShort, Version, ShortTitle, etc.)

		public object LookupVariable(string name)
		{
			object v = this.LookupVariable1(name);
			return v;
		}

		/// <summary>
		/// The first source that returns a non-null value wins, so a source earlier in the list
		/// hides later sources and the defaults for the same name.
		/// </summary>
		protected virtual object LookupVariable1(string name)
		{
			foreach (IVariableSource vs in this.VariableSources)
			{
				object v = vs.LookupVariable(name);
				if (v != null)
					return v;
			}

			return this.LookupDefaultVariable1(name);
		}

		protected virtual object LookupDefaultVariable1(string name)
		{
			return LookupDefaultVariable(name);
		}

		/// <summary>
		/// Names are matched exactly with case; only Company also accepts the all-caps spelling. An
		/// unknown name gives null, which ResolveVariables treats as unresolved. Time and date
		/// values are read from the local clock at the moment of each call.
		/// </summary>
		public static object LookupDefaultVariable(string name)
		{
			if (name == "CurrentTime.Short")
			{
				return DateTime.Now.ToShortTimeString();
			}
			else if (name == "CurrentTime.Long")
			{
				return DateTime.Now.ToLongTimeString();
			}
			else if (name == "CurrentDate.Short")
			{
				return DateTime.Today.ToShortDateString();
			}
			else if (name == "CurrentDate.Long")
			{
				return DateTime.Today.ToLongDateString();
			}
			else if (name == "ProgramVersion")
			{
				return GlobalVariables.ProgramVersion;
			}
			else if (name == "ProgramShortTitle")
			{
				return GlobalVariables.ProgramShortTitle;
			}
			else if (name == "ProgramTitle")
			{
				return GlobalVariables.ProgramTitle;
			}
			else if (name == "CompanyWebSite")
			{
				return GlobalVariables.CompanyWebSite;
			}
			else if (name == "Company" || name == "COMPANY")
			{
				return GlobalVariables.Company;
			}
			else if (name == "CompanyShort")
			{
				return GlobalVariables.CompanyShort;
			}
			else if (name == "ProgramExpirationDate")
			{
				return GlobalVariables.ExpirationDate;
			}
			else if (name == "IsInTrialMode")
			{
				return GlobalVariables.IsInTrialMode;
			}
			else if (name == "ProgramWebSite")
			{
				return GlobalVariables.ProgramWebSiteAddress;
			}
			else
				return null;
		}

		#endregion

		#region Local Enums: CompileMode, ContainerType, VariableType

		public enum CompileMode
		{
			Runtime,
			Compiletime
		}

		public enum ContainerType
		{
			Element,
			Attribute,
			Text
		}

		public enum VariableType
		{
			Runtime,
			Compiletime
		}

		/// <summary>
		/// Defaults to None, because the constructor never sets it.
		/// </summary>
		public enum VariableConversion
		{
			None,
			CompileTimeToRuntime,
			RuntimeTimeToCompileTime
		}

		#endregion
	}
}
