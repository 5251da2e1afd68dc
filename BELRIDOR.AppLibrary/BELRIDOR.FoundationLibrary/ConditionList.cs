/*
 * A StringList of conditions that every constructor sets to the escaped-pipe parse method, with an
 * implicit conversion from string, merging of two lists and renaming or removal of entries by
 * case-insensitive name.
 */
namespace BELRIDOR.FoundationLibrary
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;

    [TypeConverter(typeof(ConditionListConverter))]
    public class ConditionList : StringList
    {
        public ConditionList() : base(StringParseMethod.EscapedPipe)
        {
        }

        public ConditionList(IEnumerable<String> s) : base(s)
        {
            ParseMethod = StringParseMethod.EscapedPipe;
        }

        public ConditionList(String x) : base(x, StringParseMethod.EscapedPipe)
        {
        }

        /// <summary>
        /// Builds a new list from this one and passes each item of ext through AddUniqueNoCase, so
        /// the result is returned rather than this list being extended.
        /// </summary>
        public ConditionList Append(ConditionList ext)
        {
            var ret = new ConditionList(this);
            foreach (var e in ext)
                ret.AddUniqueNoCase(e);
            return ret;
        }

        public static implicit operator ConditionList(string x)
        {
            return new ConditionList(x);
        }

        /// <summary>
        /// Walks from the end so RemoveAt never shifts an item still to be visited. Each
        /// case-insensitive match of oldn becomes newn, or is removed when newn passes IsNull. The
        /// return value is the number of matches, counting removals too.
        /// </summary>
        public int Rename(String oldn, String newn)
        {
            int ret = 0;
            for (int i = Count - 1; i >= 0; i--)
                if (this[i].EqualsIgnoreCase(oldn))
                {
                    if (newn.IsNull())
                        RemoveAt(i);
                    else
                        this[i] = newn;
                    ret++;
                }
            return ret;
        }
    }
}
