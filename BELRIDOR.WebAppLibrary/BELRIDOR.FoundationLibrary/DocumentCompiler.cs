/*
 * Rewrites an XML document held by an XmlFile in place: it drops elements excluded by their
 * conditions, rewrites variable tokens between the {{name}} and [[name]] forms, and resolves
 * variables into attribute and text values. Compile runs those three passes in that order and
 * returns their summed counts. Traversal is recursive over the XLinq tree, and enumeration yields
 * VariableInstance and ConditionInstance records that the rename methods use to edit matching
 * nodes. The shared _mUsedRegex field is set by EnumerateVariables(BaseFile) and
 * ResolveVariables(XmlFile), so each call keeps the last choice in place.
 */
using System;
using System.Xml;
using System.Collections.Generic; 
using System.Xml.Linq;
using System.Linq;

namespace BELRIDOR.FoundationLibrary
{
	public class DocumentCompiler : BaseCompiler
	{
		/// <summary>
		/// Passes null as the whole params array to the base constructor, not an array holding one
		/// null source.
		/// </summary>
		public DocumentCompiler () : this (null)
		{}

		public DocumentCompiler (params IVariableSource[] src) : base (src)
		{ }

		public int Compile (XmlFile file)
		{
			// Conditions run first, so removed elements are never converted or resolved;
			// conversion runs before resolution so rewritten tokens are the ones resolved.
			int count = 0; 
			count += ResolveConditions(file);
			count += ConvertVariables(file);
			count += ResolveVariables(file);
			return count;
		}

		public int ResolveConditions (XmlFile file)
		{
			// With both condition lists empty no element can be excluded, so the tree is not
			// walked.
			if (ExcludeConditions.Count == 0 && IncludeConditions.Count == 0) return 0;

			int count = 0;
			// The root element itself is never tested, only its child elements and their
			// descendants; ToArray snapshots the children so removing one does not disturb the
			// loop.
			foreach (var el in file.Root.Elements().ToArray())
			{
                count += ResolveElementConditions(el);
			}
			return count;
		}

		protected int ResolveElementConditions (System.Xml.Linq.XElement root)
		{
            int count = 0;
            // Post-order walk: children are tested before their parent, so an excluded parent with
            // one excluded child adds 2 to the count.
            foreach (var el in root.Elements().ToArray())
            {
                count += ResolveElementConditions(el);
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
            // The element's conditions go to the base Exclude(ConditionList) overload, which makes
            // the keep-or-drop decision.
            ConditionList conditions = el.GetXamlConditions();
            return Exclude(conditions);
        }


		/// ---------------------------
		/// Rename
		/// ---------------------------

		public int RenameVariables (BaseFile file, string oldname, string newname)
		{
			int count = 0;
			foreach (VariableInstance var in EnumerateVariables(file))
			{
				string value = null;
				if (var.Object is XText)
				{
					value = (var.Object as XText).Value;
				}
				else if (var.Object is XAttribute)
				{
					value = (var.Object as XAttribute).Value;
				}

				// The name match ignores case, but Replace is case-sensitive, so only tokens
				// spelled exactly as oldname are rewritten, in both {{ }} and [[ ]] forms.
				if (var.Variable.EqualsIgnoreCase(oldname))
				{
					count++;
					string oldCompileTimeToken = "{{"+oldname+"}}";
					string newCompileTimeToken = "{{"+newname+"}}";

					string oldRunTimeToken = "[["+oldname+"]]";
					string newRunTimeToken = "[["+newname+"]]";

					string temp = value.Replace(oldCompileTimeToken, newCompileTimeToken);
					temp = temp.Replace(oldRunTimeToken, newRunTimeToken);

					if (var.Object is XText) { 
						(var.Object as XText).Value = temp;
					}
					else if (var.Object is XAttribute) {
						(var.Object as XAttribute).Value = temp;
					}
				}
			}

			return count;
		}

		/// ---------------------------
		/// Enumerators
		/// ---------------------------

		public IEnumerable<VariableInstance> EnumerateVariables (BaseFile file)
		{
			// This assignment runs at call time even though the element overload is lazy, so a
			// later ResolveVariables call before enumeration changes the field again.
			_mUsedRegex = _mAllRegex;

			if (file is BELRIDOR.FoundationLibrary.XmlFile) return EnumerateVariables((file as BELRIDOR.FoundationLibrary.XmlFile).Root);
			else throw new NotSupportedException();
		}

		/// ---------------------------
		/// Convert
		/// ---------------------------

		public int ConvertVariables (XmlFile file)
		{
			int count = 0;

			// The count rises once for each enumerated instance and once more for each instance
			// whose text was rewritten.
			if (Conversion == VariableConversion.None) return 0;		// exit -- nothing to convert

			foreach (VariableInstance var in EnumerateVariables(file))
			{
				string value = null;
				if (var.Object is XText)
				{
					value = (var.Object as XText).Value;
				}
				else if (var.Object is XAttribute)
				{
					value = (var.Object as XAttribute).Value;
				}

                string variable = var.Variable;

				if (var.Variable.EqualsIgnoreCase(variable))
				{
					count++;
					string temp = value;
					string compileString = variable;
					string compileToken1 = "{{" + variable + "}}";
					string compileToken2 = "[[" + compileString + "]]";
					string runtimeString = variable;
					string runtimeToken1 = "{{" + variable + "}}";
					string runtimeToken2 = "[[" + runtimeString + "]]";

					// Under CompileTimeToRuntime every [[name]] becomes {{name}}; under
					// RuntimeTimeToCompileTime every {{name}} becomes [[name]].
					if(Conversion == VariableConversion.CompileTimeToRuntime) { 
						temp = value.Replace(compileToken2, compileToken1);
					}
					else if(Conversion == VariableConversion.RuntimeTimeToCompileTime) {
						temp = value.Replace(runtimeToken1, runtimeToken2);
					}
					
					if (temp != value)
					{
						count++;
						if (var.Object is XText) { 
							(var.Object as XText).Value = temp;
						}
						else if (var.Object is XAttribute) {
							(var.Object as XAttribute).Value = temp;
						}
					}
				}
			}

		    return count;
		}

		/// ---------------------------
		/// Resolve Variables
		/// ---------------------------

		public int ResolveVariables (XmlFile file)
		{
			/// which variables we resolve depends on the Mode
			if (Mode == CompileMode.Runtime) _mUsedRegex = _mRuntimeTimeRegex;
			else _mUsedRegex =  _mCompileTimeRegex;

			// Recache is called only when at least one attribute or text node was replaced.
			int count = ResolveVariables(file.Root);
			if (count > 0)
			{
				file.Recache();
			}

			return count;
		}

		public IEnumerable<VariableInstance> EnumerateVariables (System.Xml.Linq.XElement node)
		{
			// Attributes are yielded before child nodes, and children in document order, recursing
			// depth-first into elements.
			foreach (XAttribute attr in node.Attributes())
			{
				foreach (VariableInstance v in EnumerateVariables(attr, attr.Value))
				{
					yield return v;
				}
			}

			foreach (XNode child in node.Nodes())
			{
				if (child is XText)
				{
					XText text = child as XText; 
					foreach (VariableInstance v in EnumerateVariables(text, text.Value))
					{
						yield return v;
					}
				}
				else if (child is XElement)
				{
					XElement element = child as XElement;
					foreach (VariableInstance v in EnumerateVariables(element))
					{
						yield return v;
					}
				}
			}
		}

		public int ResolveVariables (System.Xml.Linq.XElement node)
		{
			int count = 0;
			foreach (XAttribute attr in node.Attributes())
			{
				// A non-null result replaces the whole attribute value with its string form; null
				// leaves the attribute untouched and uncounted.
				object obj = ResolveVariables(attr.Value);
				if (obj != null) 
				{ 
					attr.Value = Value.GetStringValue(obj); 
					count++; 
				}
			}

			foreach (XNode child in node.Nodes())
			{
				if (child is XText) {
					XText text = child as XText;
					object obj = ResolveVariables(text.Value); 
					if (obj != null) { 
						text.Value = Value.GetStringValue(obj); 
						count++; 
					}
				}

				else if (child is XElement) {
					XElement element = child as XElement;
					// Counts from nested elements add to this element's count, so the total covers
					// the whole subtree.
					count += ResolveVariables(element);
				}
			}

			return count;
		}

		/// ---------------------------
		/// Conditions
		/// ---------------------------


		public IEnumerable<ConditionInstance> EnumerateConditions (BaseFile file)
		{
			if (file is XmlFile) return EnumerateConditions((file as XmlFile).Root);
			else throw new NotSupportedException();
		}


		public IEnumerable<ConditionInstance> EnumerateConditions (System.Xml.Linq.XElement root)
		{
			// Pre-order walk yielding one instance per condition string, starting with the given
			// element itself.
			ConditionList conditions = root.GetXamlConditions();
			if (conditions != null)
			{
				foreach (string c in conditions)
				{
					yield return new ConditionInstance(root, c);
				}
			}

			foreach (var child in root.Elements())
			{
				foreach (ConditionInstance condition in EnumerateConditions(child))
				{
					yield return condition;
				}
			}
		}

		public int RenameConditions (BaseFile file, string oldname, string newname)
		{
			int count = 0;
			// An element carrying several conditions is visited once per condition, and its list
			// is read again from the element each time.
			foreach (ConditionInstance condition in EnumerateConditions(file))
			{
                XElement el = condition.Object as XElement;
                if (el != null)
                {
                    ConditionList conditions = el.GetXamlConditions();
                    int num = conditions.Rename(oldname, newname);
                    
                    // Only a rename that changed at least one entry is written back and counted.
                    if (num > 0) {
                        el.SetXamlConditions(conditions);
                        count++;
                    }

                }
                else
                {
                    new NotSupportedException();
                }
			}
			return count;
		}
	}
}
