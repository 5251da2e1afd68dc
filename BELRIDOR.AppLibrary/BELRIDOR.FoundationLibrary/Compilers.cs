/*
 * Rewrites an XML document in place by pruning elements whose conditions are excluded, converting
 * variable markers between the {{name}} and [[name]] bracket styles, and substituting variable
 * values. Compile runs these three passes in that order and sums their change counts. Variable and
 * condition occurrences are found by recursive walks of the element tree, and the rename methods
 * reuse those walks. The inherited regex field is shared state: EnumerateVariables and
 * ResolveVariables each set it before walking, so it holds whichever value was set last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace BELRIDOR.FoundationLibrary
{
	public class DocumentCompiler : BaseCompiler
	{
		public DocumentCompiler() : this(null) { }
		public DocumentCompiler(params IVariableSource[] src) : base(src)
		{

		}

		/// <summary>
		/// Conditions are pruned first, so the later passes never touch removed elements.
		/// Conversion runs before resolution, so the resolution pass sees the converted markers.
		/// </summary>
		public int Compile(XmlFile file)
		{
			int count = 0;
			count += ResolveConditions(file);
			count += ConvertVariables(file);
			count += ResolveVariables(file);
			return count;
		}
		public int ResolveConditions(XmlFile file)
		{
			// With no include or exclude conditions configured, nothing can be removed, so the
			// tree walk is skipped.
			if (ExcludeConditions.Count == 0 && IncludeConditions.Count == 0)
			{ return 0; }

			int count = 0;
			// Only the root's children are walked, so the root element itself is never tested or
			// removed. The ToArray snapshot lets elements be removed while the loop runs.
			var ss = file.Root.Elements().ToArray();
			foreach (XElement root in ss)
			{
				count += ResolveElementConditions(root);
			}
			return count;
		}
		/// <summary>
		/// The walk is post-order: descendants are handled before the element. The count therefore
		/// includes removed descendants even when their parent is then removed as well, so an
		/// excluded child inside an excluded parent adds 2.
		/// </summary>
		protected int ResolveElementConditions(XElement root)
		{
			int count = 0;
			var ss = root.Elements().ToArray();
			foreach (XElement root1 in ss)
			{
				count += ResolveElementConditions(root1);
			}

			if (Exclude(root))
			{
				root.Remove();
				count++;
			}
			return count;
		}
		protected virtual bool Exclude(XElement el)
		{
			ConditionList cl = el.GetXamlConditions();
			return Exclude(cl);
		}
		/// <summary>
		/// The variable name is matched ignoring case, but the text replacement searches for the
		/// exact bracketed strings in both styles. The count rises once per matching occurrence.
		/// </summary>
		public int RenameVariables(BaseFile file, string oldname, string newname)
		{
			int count = 0;
			foreach (VariableInstance vi in EnumerateVariables(file))
			{
				string value1 = null;
				if (vi.Object is XText)
				{
					value1 = (vi.Object as XText).Value;
				}
				else if (vi.Object is XAttribute)
				{
					value1 = (vi.Object as XAttribute).Value;
				}

				if (vi.Variable.EqualsIgnoreCase(oldname))
				{
					count++;
					string old1 = "{{" + oldname + "}}";
					string new1 = "{{" + newname + "}}";

					string old2 = "[[" + oldname + "]]";
					string new2 = "[[" + newname + "]]";

					string value2 = value1.Replace(old1, new1);
					value2 = value2.Replace(old2, new2);

					if (vi.Object is XText)
					{
						(vi.Object as XText).Value = value2;
					}
					else if (vi.Object is XAttribute)
					{
						(vi.Object as XAttribute).Value = value2;
					}
				}
			}
			return count;
		}
		public IEnumerable<VariableInstance> EnumerateVariables(BaseFile file)
		{
			// The regex is chosen when this method is called, but the tree walk it returns runs
			// lazily, only as the caller iterates.
			_mUsedRegex = _mAllRegex;

			if (file is XmlFile)
			{
				return EnumerateVariables((file as XmlFile).Root);
			}
			throw new NotSupportedException();
		}
		/// <summary>
		/// Every enumerated instance adds one to the count, and a value that actually changes adds
		/// another, so a converted marker counts 2.
		/// </summary>
		public int ConvertVariables(XmlFile file)
		{
			if (Conversion == VariableConversion.None)
			{ return 0; }
			int count = 0;
			foreach (VariableInstance vi in EnumerateVariables(file))
			{
				string value1 = null;
				if (vi.Object is XText)
				{
					value1 = (vi.Object as XText).Value;
				}
				else if (vi.Object is XAttribute)
				{
					value1 = (vi.Object as XAttribute).Value;
				}

				var name = vi.Variable;
				if (vi.Variable.EqualsIgnoreCase(name))
				{
					count++;
					var newValue = value1;

					string name1 = name;

					string old1 = "{{" + name + "}}";
					string new1 = "[[" + name1 + "]]";

					string old2 = "[[" + name + "]]";
					string new2 = "{{" + name1 + "}}";

					switch (Conversion)
					{
						case VariableConversion.CompileTimeToRuntime:
							// For example, "id [[x]]" becomes "id {{x}}".
							newValue = value1.Replace(old2, new2);
							break;
						case VariableConversion.RuntimeTimeToCompileTime:
							// For example, "id {{x}}" becomes "id [[x]]".
							newValue = value1.Replace(old1, new1);
							break;
					}

					if (newValue != value1)
					{
						count++;
						if (vi.Object is XText)
						{
							(vi.Object as XText).Value = newValue;
						}
						else if (vi.Object is XAttribute)
						{
							(vi.Object as XAttribute).Value = newValue;
						}
					}
				}
			}
			return count;
		}
		public int ResolveVariables(XmlFile file)
		{
			// Runtime mode uses the runtime regex, and every other mode falls back to the
			// compile-time regex.
			switch (Mode)
			{
				case CompileMode.Runtime:
					_mUsedRegex = _mRuntimeTimeRegex;
					break;
				default:
					_mUsedRegex = _mCompileTimeRegex;
					break;
			}
			int count = ResolveVariables(file.Root);
			// The file is recached only when at least one value was rewritten.
			if (count > 0)
			{
				file.Recache();
			}
			return count;
		}
		/// <summary>
		/// The walk is depth-first. Attributes come first, then child nodes in document order; text
		/// nodes yield instances, elements recurse, and other node kinds are skipped.
		/// </summary>
		public IEnumerable<VariableInstance> EnumerateVariables(XElement node)
		{
			foreach (XAttribute a in node.Attributes())
			{
				foreach (VariableInstance v in EnumerateVariables(a, a.Value))
				{
					yield return v;
				}
			}
			foreach (XNode n in node.Nodes())
			{
				if (n is XText)
				{
					XText t = n as XText;
					foreach (VariableInstance v in EnumerateVariables(t, t.Value))
					{
						yield return v;
					}
					continue;
				}
				if (n is XElement)
				{
					XElement e = n as XElement;
					foreach (VariableInstance v in EnumerateVariables(e))
					{
						yield return v;
					}
					continue;
				}
			}
		}
		public int ResolveVariables(XElement node)
		{
			int count = 0;
			foreach (XAttribute a in node.Attributes())
			{
				// A null from the string overload means there is nothing to substitute, and the
				// value is left untouched.
				object o = ResolveVariables(a.Value);
				if (o != null)
				{
					a.Value = Value.GetStringValue(o);
					count++;
				}
			}
			foreach (XNode n in node.Nodes())
			{
				if (n is XText)
				{
					XText t = n as XText;
					object o = ResolveVariables(t.Value);
					if (o != null)
					{
						t.Value = Value.GetStringValue(o);
						count++;
					}
				}
				else if (n is XElement)
				{
					XElement e = n as XElement;
					count += ResolveVariables(e);
				}
			}
			return count;
		}
		public IEnumerable<ConditionInstance> EnumerateConditions(BaseFile file)
		{
			if (file is XmlFile)
			{
				return EnumerateConditions((file as XmlFile).Root);
			}
			throw new NotSupportedException();
		}
		/// <summary>
		/// The walk is pre-order and yields one instance per condition string, with the element's
		/// own conditions before its descendants'.
		/// </summary>
		public IEnumerable<ConditionInstance> EnumerateConditions(XElement root)
		{
			ConditionList cl = root.GetXamlConditions();
			if (cl != null)
			{
				foreach (string c in cl)
				{
					yield return new ConditionInstance(root, c);
				}
			}
			foreach (XElement child in root.Elements())
			{
				foreach (ConditionInstance c in EnumerateConditions(child))
				{
					yield return c;
				}
			}
		}
		public int RenameConditions(BaseFile file, string oldname, string newname)
		{
			int count = 0;
			foreach (ConditionInstance ci in EnumerateConditions(file))
			{
				XElement el = ci.Object as XElement;
				if (el != null)
				{
					// The conditions are re-read from the element and written back only when
					// Rename reports a change. The count therefore counts instances whose rename
					// altered something.
					ConditionList cl = el.GetXamlConditions();
					if (cl.Rename(oldname, newname) > 0)
					{
						el.SetXamlConditions(cl);
						count++;
					}
				}
				else
				{ new NotSupportedException(); }
			}
			return count;
		}
	}
}
