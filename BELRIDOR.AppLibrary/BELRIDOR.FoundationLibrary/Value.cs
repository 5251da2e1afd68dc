using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;

namespace BELRIDOR.FoundationLibrary
{
  public class Value
  {
    public string Source { get; private set; }
    public Unit Unit { get; private set; }
    public double Number { get; private set; }
    /// <summary>
    /// Only physical and screen lengths count. Percent, Number, EM and EX are not lengths here.
    /// </summary>
    public bool IsLength
    {
      get
      {
        switch( Unit )
        {
          case Unit.TWIPS:
          case Unit.EMU:
          case Unit.PT:
          case Unit.PX:
          case Unit.MM:
          case Unit.CM:
          case Unit.IN:
          case Unit.PC:
          case Unit.DD:
          case Unit.CC:
            return true;
        }
        return false;

      }
    }

    public bool IsNumber { get { return Unit == Unit.Number; } }
    public bool IsPercent { get { return Unit == Unit.Percent; } }

    public Value()
    {
    }

    public Value( float fx, Unit lu )
    {
      Number = fx;
      Unit = lu;
    }

    public Value( int ix, Unit lu )
    {
      Number = ix;
      Unit = lu;
    }

    public Value( double dx, Unit lu )
    {
      Number = (float)dx;
      Unit = lu;
    }


    public Value( string tmpstr )
    {
      Parse( tmpstr );

    }

    public Value( object x )
    {
      // A null x skips parsing, which leaves Unit at default(Unit); the Get*Value methods treat
      // that as 0.
      if( x != null )
        Parse( GetStringValue( x ) );

    }

    public Value( object x, Unit defaultunit )
    {
      if( x != null )
        Parse( GetStringValue( x ), defaultunit );
    }

    public static Unit GetUnit( object obj )
    {
      var temp = new Value( obj );
      return temp.Unit;
    }

    public static double PointsToTwips( double val )
    {
      return val * 20;
    }
    public static long PointsToTwips( long val )
    {
      return val * 20;
    }

    /// <summary>
    /// EMU per inch, the same figure GetPointValue divides by for Unit.EMU.
    /// </summary>
    public static int EMUFactor = 914400;

    public static int PointsToTwips( int val )
    {
      return val * 20;
    }
    /// <summary>
    /// Text that does not parse counts as 0 twips.
    /// </summary>
    public static double TwipsToPoints( string val )
    {
      return TwipsToPoints( GetDoubleValue( val, 0 ) );
    }

    public static double TwipsToPoints( double val )
    {
      return val / 20;
    }
    public static long TwipsToPoints( long val )
    {
      return val / 20;
    }
    /// <summary>
    /// Integer division truncates, so 30 tw gives 1 pt.
    /// </summary>
    public static int TwipsToPoints( int val )
    {
      return val / 20;
    }

    /// <summary>
    /// Converts to pixels at an assumed 96 dpi (4/3 pixels per point). relative is the reference
    /// size that a percentage applies to.
    /// </summary>
    public double GetPixelValue( double relative )
    {
      if( ( Unit == default( Unit ) ) || ( Unit == Unit.Token ) )
        return 0;
      if( Unit == Unit.PX )
        return Number;
      if( Unit == Unit.PT )
        return Number * 1.3333333333;
      // Twips go through points first: 240 tw is 12 pt, which gives 16 px.
      if( Unit == Unit.TWIPS )
        return Number / 20.0 * 1.3333333333;
      if( Unit == Unit.Number )
        return Number;
      if( Unit == Unit.Percent )
        return relative * ( Number / 100.0 );
      // this should return approximately 96 dpi, for the pixel size, assuming we don't have any information for specific screen size
      double pointresult = GetPointValue( relative );
      return pointresult * 1.3333333333;
    }

    /// <summary>
    /// EMUFactor / dpi is integer division done before the multiply: at 96 dpi it gives 9525 EMU
    /// per pixel, so 10 px becomes 95250. A dpi of zero throws DivideByZeroException.
    /// </summary>
    public static long PixelsToEMU( int px, int dpi )
    {
      long result = (long)px * ( EMUFactor / dpi );
      return result;
    }
    public static long PointsToEMU( double pt )
    {
      // EMUFactor / 72 is 12700 EMU per point, so 2 pt gives 25400. The cast to long truncates
      // toward zero.
      long result = (long)( pt * ( EMUFactor / 72 ) );
      return result;
    }


    public double GetPixelValue()
    {
      return GetPixelValue( 100 );
    }
    public double GetPointValue( double relative )
    {
      // Unresolved or non-numeric units measure as 0. Percent scales the caller's reference value,
      // so 50% of 200 gives 100.
      if( ( Unit == default( Unit ) ) || ( Unit == Unit.Inherit ) || ( Unit == Unit.Token ) || ( Unit == Unit.Auto ) )
        return 0;
      if( Unit == Unit.Percent )
        return relative * ( Number / 100.0 );

      switch( Unit )
      {
        case Unit.Token:
          return 0;
        case Unit.Null:
          return 0;
        case Unit.Number:
          return Number;
        /* because pixels are hard to visualize on a document and the origin depth may be unknown,
         * we can not easily determine the number of points a pixel is equvalent to.  It depends on the device
         * resolution, whether the device is in scale mode or size picture mode, or whether the 
         * picture is simply larger on a device that it is originally designed for
         * we need to know the dimensions of a device to know the number of pixels, since tablets are so
         * large, we simply say that there are 96 dpi on all devices, which is less than our low resolution
         * device, but larger than most laptop and desktop computers, even though many are approximately 110
         * dpi, this works because it renders as large or larger in almost all cases, images will look slightly
         * smaller on lowest resolution devices, but will be correct number of pixels.  This fits the pixel
         * convention closer than if we fit the shape of an image */
        case Unit.PX:
          // 1.3333333333 is 96 / 72, the 96 dpi assumption described above, so 16 px gives 12 pt.
          return Number / 1.3333333333;
        case Unit.PT:
          return Number;
        case Unit.TWIPS:
          return Number / 20.0;
        case Unit.Percent:
          return ( Number / 100.0 * relative );
        case Unit.IN:
          return Number * 72;
        case Unit.EMU:
          // 914400 EMU per inch and 72 points per inch, so 12700 EMU gives 1 pt.
          return ( Number / 914400.0 ) * 72.0;
        case Unit.CM:
          return Number * 72.0 / 2.54;
        case Unit.MM:
          return Number * 72.0 / 25.4;
        case Unit.DD:
          // 10 dd gives 10 * .01483 * 72, about 10.68 pt; a CC is twelve of these.
          return Number * .01483 * 72;
        case Unit.CC:
          return Number * .01483 * 72 * 12;
        case Unit.PC:
          // One pica is 12 points.
          return Number * 12;
      }

      // Units without a case here (Star, EM, EX, angles, times, frequencies) return Number
      // unchanged.
      return Number;
    }

    private bool Parse( string argsrc, Unit? defunit = null )
    {
      // Input that IsNull rejects, before or after trimming, becomes Unit.Null with Number 0.
      // Source is not set.
      if( argsrc.IsNull() )
      {
        Unit = Unit.Null;
        Number = 0.0;
        return true;
      }
      string src = argsrc.Trim();

      if( src.IsNull() )
      {
        Unit = Unit.Null;
        Number = 0.0;
        return true;
      }
      // the initial unit tells us how we have actually parsed the number into a unit
      // this is important, because we have no idea what this unit is representing
      // or rather the context that it represents might be different than what we expected
      // this does not mean we will represent the unit as what we parsed it as, for example
      // a "points" is four thirds of a pixel, but we still want to represent it as points
      // we just want to parse it correctly to determine the actual size
      // percentages don't have much purpose when we cannot relate them to another object
      // so we know a percentage is a percentage, but we still don't know what our value is
      // relative to, but as long as we don't lose the percentage when we translate it
      // we will know how we use it in modification to another value that is relative to it
      Unit = Unit.Token;

      // inherit and auto are compared against the trimmed text, but Source keeps the untrimmed
      // input that ToString returns.
      if( src == "inherit" )
      {
        Number = 0.0;
        Source = argsrc;
        Unit = Unit.Inherit;
        return true;
      }
      if( src == "auto" )
      {
        Number = 0.0;
        Source = argsrc;
        Unit = Unit.Auto;
        return true;
      }

      bool isvalid = false;
      double num = 0;
      bool indigits = src.ContainsDigit();
      // A trailing % or * is split off before the letter-suffix scan, because those characters are
      // not letters. If the rest does not parse, Unit stays Token and the method still returns
      // true.
      if( indigits && src.Length > 1 && src.EndsWith( "%" ) )
      {
        var newsrc = src.Subtract( 1 );

        isvalid = newsrc.TryParse( out num );
        if( isvalid )
        {
          Number = num;
          Unit = Unit.Percent;
        }

        return true;
      }
      if( indigits && src.Length > 1 && src.EndsWith( "*" ) )
      {
        var newsrc = src.Subtract( 1 );

        isvalid = newsrc.TryParse( out num );
        if( isvalid )
        {
          Number = num;
          Unit = Unit.Star;
        }

        return true;
      }
      if( src.Length > 1 )
      {

        int split = src.Length;
        // Strips every trailing letter, so "10ms" splits into "10" and "ms" and "5khz" into "5"
        // and "khz". The order of the suffix checks therefore never lets "s" or "hz" catch a
        // longer suffix.
        while( split > 0 && char.IsLetter( src[ split - 1 ] ) )
          split--;
        string part = src.Substring( 0, split );
        string end = src.Substring( split );
        // here we are < 0, but we don't want to do the hyphen, because the hyphen must directly proceed
        // the number with no spaces inbetween
        // note that "-" is shorthand for negative number
        isvalid = indigits && ( part != "-" ) && part.TryParse( out num );
        if( isvalid )
        {
          if( end.EqualsIgnoreCase( "*" ) )
          {
            Number = num;
            Unit = Unit.Star;
            return true;
          }
          if( end.EqualsIgnoreCase( "pt" ) )
          {
            Number = num;
            Unit = Unit.PT;
            return true;
          }
          if( end.EqualsIgnoreCase( "tw" ) )
          {
            Number = num;
            Unit = Unit.TWIPS;
            return true;
          }
          if( end.EqualsIgnoreCase( "eu" ) )
          {
            Number = num;
            Unit = Unit.EMU;
            return true;
          }
          if( end.EqualsIgnoreCase( "px" ) )
          {
            Number = num;
            Unit = Unit.PX;
            return true;
          }
          if( end.EqualsIgnoreCase( "cm" ) )
          {
            Number = num;
            Unit = Unit.CM;
            return true;
          }
          if( end.EqualsIgnoreCase( "mm" ) )
          {
            Number = num;
            Unit = Unit.MM;
            return true;
          }
          if( end.EqualsIgnoreCase( "in" ) )
          {
            Number = num;
            Unit = Unit.IN;
            return true;
          }
          if( end.EqualsIgnoreCase( "cc" ) )
          {
            Number = num;
            Unit = Unit.CC;
            return true;
          }
          if( end.EqualsIgnoreCase( "dd" ) )
          {
            Number = num;
            Unit = Unit.DD;
            return true;
          }
          if( end.EqualsIgnoreCase( "pc" ) )
          {
            Number = num;
            Unit = Unit.PC;
            return true;
          }
          // Unlike the other suffixes, "ex" is matched case-sensitively, so "2EX" is not matched
          // here.
          if( end.Equals( "ex" ) )
          {
            Number = num;
            Unit = Unit.EX;
            return true;
          }
          if( end.EqualsIgnoreCase( "em" ) )
          {
            Number = num;
            Unit = Unit.EM;
            return true;
          }
          if( end.EqualsIgnoreCase( "grad" ) )
          {
            Number = num;
            Unit = Unit.GRAD;
            return true;
          }
          if( end.EqualsIgnoreCase( "deg" ) )
          {
            Number = num;
            Unit = Unit.DEG;
            return true;
          }
          if( end.EqualsIgnoreCase( "rad" ) )
          {
            Number = num;
            Unit = Unit.RAD;
            return true;
          }
          if( end.EqualsIgnoreCase( "s" ) )
          {
            Number = num;
            Unit = Unit.S;
            return true;
          }
          if( end.EqualsIgnoreCase( "ms" ) )
          {
            Number = num;
            Unit = Unit.MS;
            return true;
          }
          if( end.EqualsIgnoreCase( "khz" ) )
          {
            Number = num;
            Unit = Unit.KHZ;
            return true;
          }
          if( end.EqualsIgnoreCase( "hz" ) )
          {
            Number = num;
            Unit = Unit.HZ;
            return true;
          }
        }
      }

      // Only unsuffixed numbers take defunit: "12" with a PT default becomes 12pt, while "12px"
      // keeps px.
      if( indigits )
      {
        isvalid = src.TryParse( out num );
        if( isvalid )
        {
          Number = num;
          Unit = Unit.Number;
          if( defunit.HasValue )
            Unit = defunit.Value;
          return true;
        }
      }
      // if we havn't returned true by now, then the value must be defined somewhere, it is probably defined
      // in a document style, which is still unknown.  we need to look up the style using the string "src" before
      // it becomes trimmed, after we find the style, then find the unit it represents and return the value
      // from that.
      Number = 0.0;
      Source = argsrc;
      Unit = Unit.Token;

      return true;

    }

    private bool Parse( string tmpstr )
    {
      return Parse( tmpstr, null );
    }

    /// <summary>
    /// Numbers are written with the invariant culture and the same suffixes Parse reads, so 12 PT
    /// gives "12pt", which parses back. Hz and kHz are matched ignoring case.
    /// </summary>
    public override string ToString()
    {
      switch( Unit )
      {
        case Unit.Inherit:
        case Unit.Auto:
        case Unit.Token:
          return Source;
      }
      string sn = GetStringValue( Number );
      return Format( sn, Unit );
    }

    public bool IsToken( string str )
    {
      return Unit == Unit.Token && Source.EqualsIgnoreCase( str );
    }


    /// <summary>
    /// Both null gives true. Otherwise the values are compared by their GetStringValue text,
    /// ignoring case.
    /// </summary>
    public static bool EqualNoCaseStringValue( object obj, object val )
    {
      if( obj == null )
        return val == null;
      if( val == null )
        return obj == null;
      var objstr = GetStringValue( obj );
      var valstr = GetStringValue( val );
      return objstr.EqualsIgnoreCase( valstr );
    }
    /// <summary>
    /// tests the string value against the specified string value
    /// but does not throw an exception if the values are null.
    /// </summary>
    public static bool EqualStringValue( object obj, object val )
    {
      if( obj == null )
        return val == null;
      if( val == null )
        return obj == null;

      if( val is IUrl )
        return GetStringValue( obj ) == GetStringValue( val );
      if( val is string )
        return GetStringValue( obj ) == GetStringValue( val );
      if( val is XElement )
        return GetStringValue( obj ) == GetStringValue( val );
      // Reference types other than the three above are compared by reference, not by content.
      if( !val.GetType().IsValueType )
        return val == obj;

      // Value types are compared by their invariant text, so the int 1 and the long 1 are equal.
      return GetStringValue( obj ) == GetStringValue( val );
    }


    public static string Format( string src, Unit unit )
    {
      switch( unit )
      {
        case Unit.Null: return "";
        case Unit.Inherit: return ( "inherit" );
        case Unit.Auto: return ( "auto" );
        case Unit.Token: return ( src );

        case Unit.Percent: return ( src + "%" );
        case Unit.Number: return src;
        case Unit.Star: return ( src + "*" );
        case Unit.PT: return ( src + "pt" );
        case Unit.TWIPS: return ( src + "tw" );
        case Unit.EMU: return ( src + "eu" );
        case Unit.PX: return ( src + "px" );
        case Unit.MM: return ( src + "mm" );
        case Unit.CM: return ( src + "cm" );
        case Unit.IN: return ( src + "in" );
        case Unit.DD: return ( src + "dd" );
        case Unit.CC: return ( src + "cc" );
        case Unit.PC: return ( src + "pc" );
        case Unit.EM: return ( src + "em" );
        case Unit.EX: return ( src + "ex" );
        case Unit.DEG: return ( src + "deg" );
        case Unit.GRAD: return ( src + "grad" );
        case Unit.RAD: return ( src + "rad" );
        case Unit.MS: return ( src + "ms" );
        case Unit.S: return ( src + "s" );
        case Unit.HZ: return src + "Hz";
        case Unit.KHZ: return src + "kHz";
      }
      return src;
    }

    /// <summary>
    /// null, DBNull, MultiplePropertyValue and blank text give the indeterminate state. Any other
    /// unrecognised text gives false, not null.
    /// </summary>
    public static bool? Get3StateValue( object obj )
    {
      if( obj == null )
        return null;
      if( obj is DBNull )
        return null;
      if( obj is MultiplePropertyValue )
        return null;
      if( obj.ToString().IsNull() )
        return null;
      return GetBoolValue( obj, false );
    }

    public static bool GetBoolValue( object obj )
    {
      return GetBoolValue( obj, false );
    }

    /// <summary>
    /// Accepts true/false and yes/no in any case, and exactly "0", "1", "0.0" and "1.0". Anything
    /// else, such as "2", gives defV.
    /// </summary>
    public static bool GetBoolValue( object argval, bool defV )
    {
      if( argval == null )
        return defV;
      if( argval is DBNull )
        return defV;

      if( argval is bool && ( (bool)argval ) == true )
        return true;

      if( argval is bool && ( (bool)argval ) == false )
        return false;

      // The exact-text checks below are applied after ToInvariantDecimalSeparator.
      string val = argval.ToString().ToInvariantDecimalSeparator();

      if( val.EqualsIgnoreCase( "false" ) )
        return false;
      if( val.EqualsIgnoreCase( "true" ) )
        return true;

      if( val.EqualsIgnoreCase( "no" ) )
        return false;
      if( val.EqualsIgnoreCase( "yes" ) )
        return true;

      if( val == "0" )
        return false;
      if( val == "0.0" )
        return false;
      if( val == "1.0" )
        return true;
      if( val == "1" )
        return true;

      return defV;
    }

    public static DateTime? GetDateTimeValue( object obj )
    {
      // there is not enough information
      if( obj == null )
        return null;
      if( obj is DBNull )
        return null;
      if( obj is DateTime )
        return (DateTime)obj;
      string val = obj.ToString();
      // we can assume a YYYYMMDD date
      if( val.Length == 8 && val.IndexOfAny( new char[] { '-', ':', '\\', '/' } ) == -1 )
        val = string.Format( "{0}-{1}-{2}", val.Substring( 0, 4 ), val.Substring( 4, 2 ), val.Substring( 6, 2 ) );

      DateTime dt;
      if( !val.TryParse( out dt ) )
        return null;
      return dt;
    }
    public static DateTime GetDateTimeValue( object obj, DateTime defV )
    {
      // there is not enough information
      if( obj == null )
        return defV;
      if( obj is DBNull )
        return defV;
      if( obj is DateTime )
        return (DateTime)obj;
      string val = obj.ToString();
      // we can assume a YYYYMMDD date
      if( val.Length == 8 && val.IndexOfAny( new char[] { '-', ':', '\\', '/' } ) == -1 )
        val = string.Format( "{0}-{1}-{2}", val.Substring( 0, 4 ), val.Substring( 4, 2 ), val.Substring( 6, 2 ) );

      DateTime dt;
      if( !val.TryParse( out dt ) )
        return defV;
      return dt;
    }

    public static decimal GetDecimalValue( object obj, decimal defV )
    {
      if( obj == null )
        return defV;
      if( obj is DBNull )
        return defV;
      if( obj is decimal )
        return (decimal)obj;
      // These casts throw OverflowException for NaN, infinity or magnitudes outside decimal's
      // range. Only the string path falls back to defV.
      if( obj is float )
        return (decimal)(float)obj;
      if( obj is double )
        return (decimal)(double)(double)obj;
      if( obj is byte )
        return (byte)obj;
      if( obj is short )
        return (short)obj;
      if( obj is int )
        return (int)obj;
      if( obj is long )
        return (long)obj;

      string val = GetStringValue( obj );
      decimal result = new decimal( 0 );
      if( !val.TryParse( out result ) )
        return defV;
      return result;

    }

    /// <summary>
    /// The NaN default needs double.IsNaN to detect, because NaN never compares equal.
    /// </summary>
    public static double GetDoubleValue( object obj )
    {
      return GetDoubleValue( obj, Double.NaN );
    }

    /// <summary>
    /// converts and returns a value returned by foundation as a double
    /// returns defaultvalue if cannot translate
    /// </summary>
    /// <param name="obj">an object (typically a value returned by foundation)</param>
    /// <param name="defV">a default value to return</param>
    /// <returns>the converted at version of obj</returns>
    public static double GetDoubleValue( object obj, double defV )
    {

      if( obj == null )
        return defV;
      if( obj is DBNull )
        return defV;
      if( obj is double )
        return (double)obj;
      if( obj is float )
        return (float)obj;
      if( obj is decimal )
        return (double)(double)(decimal)obj;
      if( obj is byte )
        return (byte)obj;
      if( obj is short )
        return (short)obj;
      if( obj is int )
        return (int)obj;
      if( obj is long )
        return (long)obj;
      string val = GetStringValue( obj );


      double result = 0;
      if( !val.TryParse( out result ) )
        return defV;
      return result;
    }

    /// <summary>
    /// converts and returns a value returned by foundation as a float
    /// returns defaultvalue if cannot translate
    /// </summary>
    /// <param name="obj">an object (typically a value returned by foundation)</param>
    /// <param name="defV">a default value to return</param>
    /// <returns>the converted at version of obj</returns>
    public static float GetFloatValue( object obj, float defV )
    {
      if( obj == null )
        return defV;
      if( obj is DBNull )
        return defV;
      if( obj is float )
        return (float)obj;
      if( obj is double )
        return (float)(double)obj;
      if( obj is decimal )
        return (float)(decimal)obj;
      if( obj is byte )
        return (float)(byte)obj;
      if( obj is short )
        return (float)(short)obj;
      if( obj is int )
        return (float)(int)obj;
      if( obj is long )
        return (float)(long)obj;

      string val = GetStringValue( obj );
      float result = 0;
      if( !val.TryParse( out result ) )
        return defV;
      return result;
    }

    /// <summary>
    /// converts and returns a value returned by foundation as an int
    /// returns defaultvalue if cannot translate
    /// </summary>
    /// <param name="obj">an object (typically a value returned by foundation)</param>
    /// <param name="defV">a default value to return</param>
    /// <returns>the converted at version of obj</returns>
    public static int GetIntValue( object obj, int defV )
    {
      if( obj == null )
        return defV;
      if( obj is DBNull )
        return defV;
      if( obj is byte )
        return (int)(byte)obj;
      if( obj is short )
        return (int)(short)obj;
      if( obj is int )
        return (int)obj;
      if( obj is long )
        return (int)(long)obj;
      if( obj is float )
        return (int)(float)obj;
      if( obj is double )
        return (int)(double)obj;
      if( obj is decimal )
        return (int)(decimal)obj;
      // Text is parsed as a double and then truncated toward zero, so "3.9" gives 3.
      var val = obj.ToString();
      double dval = 0;
      if( !val.TryParse( out dval ) )
        return defV;
      return (int)dval;
    }

    /// <summary>
    /// converts and returns a value returned by foundation as a long
    /// returns defaultvalue if cannot translate
    /// </summary>
    /// <param name="obj">an object (typically a value returned by foundation)</param>
    /// <param name="defV">a default value to return</param>
    /// <returns>the converted at version of obj</returns>
    public static long GetLongValue( object obj, long defV )
    {
      if( obj == null )
        return defV;
      if( obj is DBNull )
        return defV;
      if( obj is byte )
        return (byte)obj;
      if( obj is short )
        return (short)obj;
      if( obj is int )
        return (int)obj;
      if( obj is long )
        return (long)obj;
      if( obj is float )
        return (long)(float)obj;
      if( obj is double )
        return (long)(double)obj;
      if( obj is decimal )
        return (long)(decimal)obj;
      var val = obj.ToString();
      long lval = 0;
      // Text goes through long.TryParse, so "3.5" gives defV here, although GetIntValue returns 3
      // for it.
      if( !long.TryParse( val, out lval ) )
        return defV;
      return lval;
    }

    /// <summary>
    /// converts and returns a value returned by foundation as a string
    /// returns defaultvalue if cannot translate
    /// </summary>
    /// <param name="obj">an object (typically a value returned by foundation)</param>
    /// <param name="defV">a default value to return</param>
    /// <returns>the converted at version of obj</returns>
    public static string GetStringValue( object obj, string defV )
    {
      if( obj == null )
        return defV;
      if( obj is DBNull )
        return defV;
      if( obj is string )
        return (string)obj;
      return GetStringValue( obj );
    }



    /// <summary>
    /// Numbers use the invariant culture, and DateTime uses the round-trip "o" format. Booleans
    /// come out lowercase, which GetBoolValue reads back.
    /// </summary>
    public static string GetStringValue( object obj )
    {
      if( obj == null )
        return null;
      if( obj is string )
        return (string)obj;
      if( obj is DBNull )
        return null;
      if( obj is bool )
      {
        if( (bool)obj == false )
          return "false";
        else
          return "true";
      }
      if( obj is bool? )
      {
        if( ( (bool?)obj ).Value == false )
          return "false";
        else
          return "true";
      }
      if( obj is DateTime )
      {
        var dtval = (DateTime)obj;
        string result = dtval.ToString( "o" );
        return result;
      }
      if( obj is DateTime? )
      {
        var result = ((DateTime?)obj).Value.ToString( "o" );
        return result;
      }
      if( obj is int )
      {
        var ival = (int)obj;
        var result = ival.ToString( NumberFormatInfo.InvariantInfo );
        return result;
      }
      if( obj is int? )
      {
        var result = ( (int?)obj ).Value.ToString( NumberFormatInfo.InvariantInfo );
        return result;
      }
      if( obj is float )
      {
        float fval = (float)obj;
        string result = fval.ToString( NumberFormatInfo.InvariantInfo );
        return result;
      }
      if( obj is float? )
      {
        string result = ( (float?)obj ).Value.ToString( NumberFormatInfo.InvariantInfo );
        return result;
      }
      if( obj is double )
      {
        var dval = (double)obj;
        var result = dval.ToString( NumberFormatInfo.InvariantInfo );
        return result;
      }
      if( obj is double? )
      {
        var result = ( (double?)obj ).Value.ToString( NumberFormatInfo.InvariantInfo );
        return result;
      }
      if( obj is decimal )
      {
        var dval = (decimal)obj;
        var result = dval.ToString( NumberFormatInfo.InvariantInfo );
        return result;
      }
      if( obj is decimal? )
      {
        var result = ( (decimal?)obj ).Value.ToString( NumberFormatInfo.InvariantInfo );
        return result;
      }
      if( obj is XElement )
      {
        var result = ( obj as XElement ).ToString();
        return result;
      }
      if( obj is StringList )
      {
        var result = ( obj as StringList ).ToString();
        return result;
      }
      // Other types use their TypeConverter's invariant string before falling back to ToString.
      System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter( obj );
      if( converter.CanConvertTo( typeof( string ) ) )
      {
        var result = converter.ConvertToInvariantString( obj );
        return result;
      }
      return obj.ToString();
    }

    /// <summary>
    /// converts and returns a value returned by foundation as a url
    /// returns defaultvalue if cannot translate
    /// </summary>
    /// <param name="obj">an object (typically a value returned by foundation)</param>
    /// <param name="defV">a default value to return</param>
    /// <returns>the converted at version of obj</returns>
    public static IUrl GetUrlValue( object obj, IUrl defV )
    {
      if( obj == null )
        return defV;
      if( obj is DBNull )
        return defV;
      if( obj is IUrl )
        return (IUrl)obj;
      string val = obj.ToString();
      Url url;
      if( !Url.TryParse( val, out url ) )
        return defV;
      return url;
    }

    /// <summary>
    /// Strings meant for double or float use the lenient parsers (NaN on failure) and strings meant
    /// for decimal give 0. Other mismatches use the TypeConverter for t, and its exceptions are not
    /// caught here.
    /// </summary>
    public static object GetValue( Type t, object value )
    {
      var result = value;
      if( result is DBNull )
        result = null;
      if( ( t == typeof( double ) && value is string ) )
        return Value.GetDoubleValue( value );
      if( ( t == typeof( float ) && value is string ) )
        return Value.GetFloatValue( value, System.Single.NaN );
      if( ( t == typeof( decimal ) && value is string ) )
        return Value.GetDecimalValue( value, 0 );
      if( ( value != null ) && ( value.GetType() != t ) )
      {
        System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter( t );
        if( converter.CanConvertFrom( value.GetType() ) )
          result = converter.ConvertFrom( value );
        else
          result = value;
      }
      return result;
    }

    public static object SafeGetValue( Type t, object value )
    {
      return SafeGetValue( t, value, null );
    }

    public static T SafeGetValue<T>( object value )
    {
      return (T)SafeGetValue( typeof( T ), value, null );
    }

    public static T SafeGetValue<T>( object value, object defvalue )
    {
      return (T)SafeGetValue( typeof( T ), value, defvalue );
    }

    /// <summary>
    /// defvalue is used only when its runtime type is exactly t: SafeGetValue&lt;double&gt;("x", 1)
    /// returns 0.0, because 1 is an int.
    /// </summary>
    public static object SafeGetValue( Type t, object value, object defvalue )
    {
      if( value is DBNull )
        value = null;

      var result = value;
      if( ( value != null ) && ( value.GetType() != t ) )
      {
        if( t == typeof( int ) )
        {
          return GetIntValue( value, ( defvalue is int ) ? (int)defvalue : 0 );
        }
        if( t == typeof( long ) )
        {
          return GetLongValue( value, ( defvalue is long ) ? (long)defvalue : 0 );
        }
        if( t == typeof( float ) )
        {
          return (float)GetFloatValue( value, ( defvalue is float ) ? (float)defvalue : 0 );
        }
        if( t == typeof( double ) )
        {
          return (double)GetDoubleValue( value, ( defvalue is double ) ? (double)defvalue : 0.0 );
        }
        if( t == typeof( decimal ) )
        {
          return GetDecimalValue( value, ( defvalue is decimal ) ? (decimal)defvalue : 0 );
        }
        if( t == typeof( bool ) )
        {
          return GetBoolValue( value, ( defvalue is bool ) ? (bool)defvalue : false );
        }
        System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter( t );
        if( converter.CanConvertFrom( value.GetType() ) )
        {
          // A converter that fails yields defvalue, which still goes through the null handling
          // below.
          try
          {
            result = converter.ConvertFrom( value );
          }
          catch( Exception )
          {

            result = defvalue;
          }



        }
        else if( t.IsValueType )
        {
          if( converter.CanConvertFrom( typeof( string ) ) )
            result = converter.ConvertFrom( GetStringValue( value ) );
          else
            result = defvalue;
        }

      }
      // A null result becomes null for string, the default instance for value types (0, false),
      // and a new instance for classes with a parameterless constructor. Other classes get null.
      if( result == null )
      {
        if( t == typeof( string ) )
          return result;
        if( t.IsValueType )
        {
          var resultv = Activator.CreateInstance( t );
          return resultv;
        }
        var ctor = t.GetConstructor( Type.EmptyTypes );
        if( ctor == null )
          return null;
        return ctor.Invoke( null );
      }
      return result;
    }

    /// <summary>
    /// With a non-null a, a.Equals decides, including when b is null.
    /// </summary>
    public static bool SafeEquals( object a, object b )
    {
      if( a == null && b == null )
        return true;
      if( a == null )
        return false;
      return a.Equals( b );
    }
  }
}
