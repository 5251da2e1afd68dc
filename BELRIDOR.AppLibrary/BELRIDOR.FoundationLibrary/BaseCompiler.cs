/*
 * Finds placeholder tokens in text, written as {{name}} for runtime or [[name]] for compile time,
 * and replaces each with the string form of its looked-up value. Lookup asks each IVariableSource
 * in VariableSources in list order and then falls back to a fixed set of built-in names. Exclude
 * uses IncludeConditions and ExcludeConditions to decide whether a block tagged with conditions is
 * dropped. _mUsedRegex is not assigned in this class, yet ResolveVariables and EnumerateVariables
 * match with it, so it must be set before they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Text.RegularExpressions;

namespace BELRIDOR.FoundationLibrary
{
	public abstract class BaseCompiler : Controller
	{
		public enum ContainerType
		{
			Element,
			Attribute,
			Text
		};
		public enum CompileMode
		{
			Runtime,
			Compiletime
		};
		/// <summary>
		/// Unlisted names return null. AssemblyTitle or AssemblyCompany also return null when the
		/// attribute is absent, because those cases break out of the switch. Matching is
		/// case-sensitive, which is why Company and COMPANY are both listed.
		/// </summary>
		public static object LookupDefaultVariable(string name)
		{
			switch (name)
			{
				case "AssemblyTitle":
					{
						// The attribute is read from the assembly that defines the running WPF
						// Application's type, so Application.Current must be set.
						Assembly ass = Assembly.GetAssembly(Application.Current.GetType());
						AssemblyTitleAttribute at = (AssemblyTitleAttribute)ass.GetCustomAttributes(false).FirstOrDefault(p => p is AssemblyTitleAttribute);
						if (at != null)
						{ return at.Title; }
					}
					break;
				case "AssemblyCompany":
					{
						Assembly ass = Assembly.GetAssembly(Application.Current.GetType());
						AssemblyCompanyAttribute at = (AssemblyCompanyAttribute)ass.GetCustomAttributes(false).FirstOrDefault(p => p is AssemblyCompanyAttribute);
						if (at != null)
						{ return at.Company; }
					}
					break;
				case "CurrentTime.Short":
					{
						// Values are taken at the moment of the call and formatted with the
						// current culture.
						DateTime dt = DateTime.Now;
						return dt.ToShortTimeString();
					}
				case "CurrentTime.Long":
					{
						DateTime dt = DateTime.Now;
						return dt.ToLongTimeString();
					}
				case "CurrentDate.Short":
					{
						DateTime dt = DateTime.Today;
						return dt.ToShortDateString();
					}
				case "CurrentDate.Long":
					{
						DateTime dt = DateTime.Today;
						return dt.ToLongDateString();
					}
				case "ProgramVersion":
					{
						return GlobalVariables.ProgramVersion;
					}
				case "ProgramShortTitle":
					{
						return GlobalVariables.ProgramShortTitle;
					}
				case "ProgramTitle":
					{
						return GlobalVariables.ProgramTitle;
					}
				case "CompanyWebSite":
					{
						return GlobalVariables.CompanyWebSite;
					}
				case "Company":
				case "COMPANY":
					{
						return GlobalVariables.Company;
					}
				case "CompanyShort":
					{
						return GlobalVariables.CompanyShort;
					}

				case "ProgramExpirationDate":
					{
						return GlobalVariables.ExpirationDate;
					}

				case "IsInTrialMode":
					{
						return GlobalVariables.IsInTrialMode;
					}

				case "ProgramWebSite":
					{
						return GlobalVariables.ProgramWebSiteAddress;
					}
			}

			return null;
		}
		public enum VariableConversion
		{
			None,
			CompileTimeToRuntime,
			RuntimeTimeToCompileTime,
		}
		public VariableConversion Conversion
		{
			get;
			set;
		}
		protected Regex _mUsedRegex;
		public List<IVariableSource> VariableSources { get; set; }
		public CompileMode Mode
		{
			get;
			set;
		}
		public ConditionList ExcludeConditions
		{
			get;
			set;
		}
		public ConditionList IncludeConditions
		{
			get;
			set;
		}
		public bool AutoPrefixConditionBlocks
		{
			get;
			set;
		}
		public BaseCompiler() : this(null) { }
		/// <summary>
		/// True means drop the block. A null or empty list never excludes. If IncludeConditions is
		/// non-empty, every listed condition must be in it; after that, any condition found in
		/// ExcludeConditions excludes. Example: Include {A} and clist {A, B} gives true, because B
		/// is missing.
		/// </summary>
		public virtual bool Exclude(ConditionList clist)
		{
			if (clist == null)
			{ return false; }
			if (clist.Count == 0)
			{ return false; }

			if (IncludeConditions.Count > 0)
			{
				foreach (string c in clist)
				{
					if (!IncludeConditions.ContainsNoCase(c))
					{ return true; }
				}
			}

			if (ExcludeConditions.Count > 0)
			{
				foreach (string c in clist)
				{
					if (ExcludeConditions.ContainsNoCase(c))
					{ return true; }
				}
			}

			return false;
		}

		/// <summary>
		/// Null entries in src are skipped. The parameterless constructor passes null as the whole
		/// array, which is accepted too.
		/// </summary>
		public BaseCompiler(params IVariableSource[] src)
		{
			Mode = CompileMode.Runtime;
			VariableSources = new List<IVariableSource>();
			if (src != null)
			{
				foreach (IVariableSource s in src)
				{
					if (s != null)
					{
						VariableSources.Add(s);
					}
				}
			}
			ExcludeConditions = new ConditionList();
			IncludeConditions = new ConditionList();
		}

		/// <summary>
		/// Each pattern needs a token body with no brace or bracket, and also no '^', because '^'
		/// sits inside the negated character class. _mAllRegex accepts either token form.
		/// </summary>
		protected Regex _mAllRegex = new Regex("\\{\\{[^\\{^\\}]+\\}\\}|\\[\\[[^\\[^\\]]+\\]\\]");
		protected Regex _mCompileTimeRegex = new Regex("\\[\\[[^\\[^\\]]+\\]\\]");
		protected Regex _mRuntimeTimeRegex = new Regex("\\{\\{[^\\{^\\}]+\\}\\}");
		protected Stack<object> _mValueStack = new Stack<object>();
		/// <summary>
		/// Returns the changed text, or null when nothing was substituted. input must not be null.
		/// Any "{}" is deleted first and counts as a change. A token whose lookup is null stays in
		/// place, while a resolved token is replaced everywhere it occurs. Matches come from the
		/// string as it was when Match was called, so replacing inside the loop does not disturb
		/// iteration.
		/// </summary>
		public virtual object ResolveVariables(string input)
		{
			int count = 0;

			if (input.Contains("{}"))
			{
				input = input.Replace("{}", "");
				count++;
			}
			for (Match m = _mUsedRegex.Match(input); m.Success; m = m.NextMatch())
			{
				string v = m.Value;
				v = v.Unwrap(2);

				object o = LookupVariable(v);
				if (o != null)
				{
					string s = Value.GetStringValue(o, "");
					count++;
					input = input.Replace(m.Value, s);
				}
			}
			if (count > 0)
			{ return input; }
			return null;
		}
		public class VariableInstance
		{
			public Match Match { get; set; }
			public object Object { get; set; }
			public string Variable { get; set; }
			public VariableType Type { get; set; }
			public VariableInstance(object node, Match m)
			{
				Match = m;
				Object = node;
				Variable = m.Value.Unwrap(2);
				// A token starting with '{' is a {{...}} runtime token. Every other match starts
				// with '[' and is compile time.
				if (m.Value[0] == '{')
				{ Type = VariableType.Runtime; }
				else
				{ Type = VariableType.Compiletime; }
			}
		}
		/// <summary>
		/// Lazy: each match is produced only as the caller iterates, paired with the given node.
		/// </summary>
		public IEnumerable<VariableInstance> EnumerateVariables(object node, string input)
		{
			for (Match m = _mUsedRegex.Match(input); m.Success; m = m.NextMatch())
			{
				string ms = m.Value;
				ms = ms.Unwrap(2);

				yield return new VariableInstance(node, m);
			}
		}
		public object LookupVariable(string name)
		{
			object o = LookupVariable1(name);
			return o;
		}
		/// <summary>
		/// The first non-null answer wins, so earlier sources override later ones and the built-in
		/// names.
		/// </summary>
		protected virtual object LookupVariable1(string name)
		{
			foreach (IVariableSource vs in VariableSources)
			{
				object o = vs.LookupVariable(name);
				if (o != null)
				{ return o; }
			}
			return LookupDefaultVariable1(name);
		}
		/// <summary>
		/// Virtual hook for the built-in fallback; by default it forwards to the static
		/// LookupDefaultVariable.
		/// </summary>
		protected virtual object LookupDefaultVariable1(string name)
		{
			return LookupDefaultVariable(name);
		}
		public class VariableOwner
		{
			public object Object { get; set; }
			public System.Reflection.PropertyInfo Property { get; set; }
			public VariableOwner(object node, System.Reflection.PropertyInfo c)
			{
				Object = node;
				Property = c;
			}
		}
		public enum VariableType
		{
			Runtime,
			Compiletime,
		}
		public class ConditionInstance
		{
			public object Object { get; set; }
			public string Condition { get; set; }
			public ConditionInstance(object node, string c)
			{
				Object = node;
				Condition = c;
			}
		}
	}

}
