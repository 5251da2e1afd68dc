namespace BELRIDOR.AppLibrary
	{
	/// <summary>
	/// The Porter stemming algorithm (M.F. Porter, 1980): reduces an English word to its stem,
	/// so that "connect", "connected", "connecting" and "connection" share the stem "connect".
	/// Search databases are keyed on these stems.
	/// </summary>
	public class PorterStemmer : StemmerInterface
		{
		char[] _mB;
		int _mK;
		int _mJ;

		#region StemmerInterface
		/// <summary>Lower-case the term, then return its stem</summary>
		public string stemNoCaseTerm(string s)
			{
			if (s == null)
				{
				return null;
				}
			string term = s.ToLowerInvariant();
			if (term.Length <= 2)
				{
				return term;
				}
			_mB = term.ToCharArray();
			_mK = _mB.Length - 1;
			Step1ab();
			if (_mK > 0)
				{
				Step1c();
				Step2();
				Step3();
				Step4();
				Step5();
				}
			return new string(_mB, 0, _mK + 1);
			}
		#endregion
		#region Helpers
		// True when b[i] is a consonant
		bool Cons(int i)
			{
			switch (_mB[i])
				{
				case 'a':
				case 'e':
				case 'i':
				case 'o':
				case 'u':
					return false;
				case 'y':
					return i == 0 ? true : !Cons(i - 1);
				default:
					return true;
				}
			}

		// The number of consonant sequences between 0 and j: [C](VC)^m[V]
		int M()
			{
			int n = 0;
			int i = 0;
			while (true)
				{
				if (i > _mJ) return n;
				if (!Cons(i)) break;
				i++;
				}
			i++;
			while (true)
				{
				while (true)
					{
					if (i > _mJ) return n;
					if (Cons(i)) break;
					i++;
					}
				i++;
				n++;
				while (true)
					{
					if (i > _mJ) return n;
					if (!Cons(i)) break;
					i++;
					}
				i++;
				}
			}

		// True when 0..j contains a vowel
		bool VowelInStem()
			{
			for (int i = 0; i <= _mJ; i++)
				{
				if (!Cons(i)) return true;
				}
			return false;
			}

		// True when j-1, j is a double consonant
		bool DoubleC(int j)
			{
			if (j < 1) return false;
			if (_mB[j] != _mB[j - 1]) return false;
			return Cons(j);
			}

		// True when i-2, i-1, i is consonant-vowel-consonant and the last is not w, x or y
		bool Cvc(int i)
			{
			if (i < 2 || !Cons(i) || Cons(i - 1) || !Cons(i - 2)) return false;
			char ch = _mB[i];
			return ch != 'w' && ch != 'x' && ch != 'y';
			}

		bool Ends(string s)
			{
			int l = s.Length;
			int o = _mK - l + 1;
			if (o < 0) return false;
			for (int i = 0; i < l; i++)
				{
				if (_mB[o + i] != s[i]) return false;
				}
			_mJ = _mK - l;
			return true;
			}

		// Sets j+1..k to s, readjusting k
		void SetTo(string s)
			{
			int l = s.Length;
			int o = _mJ + 1;
			if (o + l > _mB.Length)
				{
				char[] nb = new char[o + l];
				System.Array.Copy(_mB, nb, _mB.Length);
				_mB = nb;
				}
			for (int i = 0; i < l; i++)
				{
				_mB[o + i] = s[i];
				}
			_mK = _mJ + l;
			}

		void R(string s)
			{
			if (M() > 0) SetTo(s);
			}
		#endregion
		#region Steps
		// Plurals and -ed or -ing
		void Step1ab()
			{
			if (_mB[_mK] == 's')
				{
				if (Ends("sses")) _mK -= 2;
				else if (Ends("ies")) SetTo("i");
				else if (_mB[_mK - 1] != 's') _mK--;
				}
			if (Ends("eed"))
				{
				if (M() > 0) _mK--;
				}
			else if ((Ends("ed") || Ends("ing")) && VowelInStem())
				{
				_mK = _mJ;
				if (Ends("at")) SetTo("ate");
				else if (Ends("bl")) SetTo("ble");
				else if (Ends("iz")) SetTo("ize");
				else if (DoubleC(_mK))
					{
					_mK--;
					char ch = _mB[_mK];
					if (ch == 'l' || ch == 's' || ch == 'z') _mK++;
					}
				else if (M() == 1 && Cvc(_mK)) SetTo("e");
				}
			}

		// Terminal y to i when there is another vowel in the stem
		void Step1c()
			{
			if (Ends("y") && VowelInStem()) _mB[_mK] = 'i';
			}

		// Double suffixes to single ones
		void Step2()
			{
			if (_mK == 0) return;
			switch (_mB[_mK - 1])
				{
				case 'a':
					if (Ends("ational")) { R("ate"); break; }
					if (Ends("tional")) { R("tion"); break; }
					break;
				case 'c':
					if (Ends("enci")) { R("ence"); break; }
					if (Ends("anci")) { R("ance"); break; }
					break;
				case 'e':
					if (Ends("izer")) { R("ize"); break; }
					break;
				case 'l':
					if (Ends("bli")) { R("ble"); break; }
					if (Ends("alli")) { R("al"); break; }
					if (Ends("entli")) { R("ent"); break; }
					if (Ends("eli")) { R("e"); break; }
					if (Ends("ousli")) { R("ous"); break; }
					break;
				case 'o':
					if (Ends("ization")) { R("ize"); break; }
					if (Ends("ation")) { R("ate"); break; }
					if (Ends("ator")) { R("ate"); break; }
					break;
				case 's':
					if (Ends("alism")) { R("al"); break; }
					if (Ends("iveness")) { R("ive"); break; }
					if (Ends("fulness")) { R("ful"); break; }
					if (Ends("ousness")) { R("ous"); break; }
					break;
				case 't':
					if (Ends("aliti")) { R("al"); break; }
					if (Ends("iviti")) { R("ive"); break; }
					if (Ends("biliti")) { R("ble"); break; }
					break;
				case 'g':
					if (Ends("logi")) { R("log"); break; }
					break;
				}
			}

		// -ic-, -full, -ness etc.
		void Step3()
			{
			switch (_mB[_mK])
				{
				case 'e':
					if (Ends("icate")) { R("ic"); break; }
					if (Ends("ative")) { R(""); break; }
					if (Ends("alize")) { R("al"); break; }
					break;
				case 'i':
					if (Ends("iciti")) { R("ic"); break; }
					break;
				case 'l':
					if (Ends("ical")) { R("ic"); break; }
					if (Ends("ful")) { R(""); break; }
					break;
				case 's':
					if (Ends("ness")) { R(""); break; }
					break;
				}
			}

		// -ant, -ence etc. in context <c>vcvc<v>
		void Step4()
			{
			if (_mK == 0) return;
			switch (_mB[_mK - 1])
				{
				case 'a':
					if (Ends("al")) break;
					return;
				case 'c':
					if (Ends("ance")) break;
					if (Ends("ence")) break;
					return;
				case 'e':
					if (Ends("er")) break;
					return;
				case 'i':
					if (Ends("ic")) break;
					return;
				case 'l':
					if (Ends("able")) break;
					if (Ends("ible")) break;
					return;
				case 'n':
					if (Ends("ant")) break;
					if (Ends("ement")) break;
					if (Ends("ment")) break;
					if (Ends("ent")) break;
					return;
				case 'o':
					if (Ends("ion") && _mJ >= 0 && (_mB[_mJ] == 's' || _mB[_mJ] == 't')) break;
					if (Ends("ou")) break;
					return;
				case 's':
					if (Ends("ism")) break;
					return;
				case 't':
					if (Ends("ate")) break;
					if (Ends("iti")) break;
					return;
				case 'u':
					if (Ends("ous")) break;
					return;
				case 'v':
					if (Ends("ive")) break;
					return;
				case 'z':
					if (Ends("ize")) break;
					return;
				default:
					return;
				}
			if (M() > 1) _mK = _mJ;
			}

		// Final -e and -ll
		void Step5()
			{
			_mJ = _mK;
			if (_mB[_mK] == 'e')
				{
				int a = M();
				if (a > 1 || a == 1 && !Cvc(_mK - 1)) _mK--;
				}
			if (_mB[_mK] == 'l' && DoubleC(_mK) && M() > 1) _mK--;
			}
		#endregion
		}
	}
