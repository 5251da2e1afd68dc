/*
 * Compiles a WPF logical tree in place in three passes. It removes elements whose conditions
 * exclude them, converts variable markers between the [[name]] and {{name}} forms, then
 * substitutes looked-up values for those markers. Each pass walks the tree recursively through
 * EnumerateLogicalChildren and returns a count of changes, and Compile sums the counts. Markers
 * are read from Run text, the string content of ContentControls and Hyperlink NavigateUri. A
 * resolved value may be plain text, or an element, Inline, Block or FlowDocument that takes the
 * place of the run that named it. The string resolver matches with the shared _mUsedRegex field,
 * which EnumerateVariables and ResolveVariables(DependencyObject) assign, so its behaviour depends
 * on which of them ran last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class XamlCompiler : BaseCompiler
    {
        public XamlCompiler( )
            : this( null )
        { }

        /// <summary>
        /// Variable sources are handed to BaseCompiler; the parameterless constructor passes null
        /// as the whole params array.
        /// </summary>
        public XamlCompiler( params IVariableSource[ ] src )
            : base( src )
        { }

        /// <summary>
        /// Order matters: excluded elements are removed before conversion or lookup, so their
        /// markers are never counted or resolved, and conversion runs before resolution so the
        /// resolve pass sees the converted markers.
        /// </summary>
        public int Compile( DependencyObject root )
        {
            int result = this.ResolveConditions( root );

            result += this.ConvertVariables( root );

            result += this.ResolveVariables( root );

            return result;
        }

        public int ResolveConditions( DependencyObject root )
        {
            // With no include or exclude conditions configured nothing can be excluded, so the
            // walk is skipped and 0 is returned.
            if ( this.ExcludeConditions.Count == 0 && this.IncludeConditions.Count == 0 )
                return 0;

            int result = 0;

            // Only the children of root are tested; root itself is never removed. ToArray takes a
            // snapshot because removals change the child collection during the loop.
            foreach ( DependencyObject child in root.EnumerateLogicalChildren< DependencyObject >( ).ToArray( ) )
            {
                result += this.ResolveElementConditions( child );
            }

            return result;
        }

        /// <summary>
        /// Post-order: descendants are tested and removed first, then the element itself, so the
        /// count includes excluded descendants of an element that is also removed; an excluded
        /// Section holding one excluded Paragraph adds 2.
        /// </summary>
        protected int ResolveElementConditions( DependencyObject root )
        {
            int result = 0;

            foreach ( DependencyObject child in root.EnumerateLogicalChildren< DependencyObject >( ).ToArray( ) )
            {
                result += this.ResolveElementConditions( child );
            }

            if ( this.Exclude( root ) )
            {
                // Removing an element from its logical parent takes its whole subtree out of the
                // document.
                root.RemoveFromLogicalParent( );
                result++;
            }

            return result;
        }

        /// <summary>
        /// Exclusion is decided by the base Exclude(ConditionList) overload. As a side effect, when
        /// AutoPrefixConditionBlocks is set and a conditional element is kept, its conditions are
        /// shown as an underlined label at the start of its paragraph. Each call inserts a new
        /// label, so running the condition pass twice over one tree adds the label twice.
        /// </summary>
        protected virtual bool Exclude( DependencyObject el )
        {
            ConditionList dl = el.GetXamlConditions( );

            bool result = this.Exclude( dl );

            if ( this.AutoPrefixConditionBlocks && !result && dl.Count > 0 )
            {
                Paragraph pTest = el as Paragraph;

                if ( el is Section )
                {
                    // For a Section the label goes into the first Paragraph among its logical
                    // children; with none, pTest becomes null and no label is added.
                    pTest = ( ( Section ) el ).EnumerateLogicalChildren< Paragraph >( ).FirstOrDefault( );
                }

                // A paragraph without inlines gets no label, because InsertBefore needs an
                // existing first inline to anchor on.
                if ( pTest != null && pTest.Inlines.FirstInline != null )
                {
                    StringBuilder sb = new StringBuilder( );

                    // Each condition name goes through CamelToUIString and the names are joined
                    // with ", " in list order, so two conditions give "A, B" before Colon and a
                    // trailing space are applied.
                    foreach ( string s in dl )
                    {
                        string os = s.CamelToUIString( );

                        if ( sb.Length > 0 )
                            sb.Append( ", " );

                        sb.Append( os );
                    }

                    {
                        // The label gets its own Span so the underline covers only the label and
                        // not the paragraph's existing text.
                        Span dummy = new Span( );
                        dummy.Inlines.Add( new Run( sb.ToString( ).Colon( ) + " " ) );
                        dummy.TextDecorations = TextDecorations.Underline;
                        pTest.Inlines.InsertBefore( pTest.Inlines.FirstInline, dummy );
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Renames a variable in Run text and in string ContentControl content, rewriting both the
        /// {{old}} and [[old]] forms, and returns the number of matching instances. Hyperlink
        /// instances carry a VariableOwner as Object, so their text stays null and they are
        /// skipped.
        /// </summary>
        public int RenameVariables( DependencyObject file, string oldname, string newname )
        {
            int result = 0;

            foreach ( VariableInstance vi in ( this.EnumerateVariables( file ) ) )
            {
                string text = null;

                if ( vi.Object is Run )
                {
                    text = ( vi.Object as Run ).Text;
                }
                else
                if ( vi.Object is ContentControl )
                {
                    text = ( vi.Object as ContentControl ).Content as string;
                }

                if ( text != null && vi.Variable.EqualsIgnoreCase( oldname ) )
                {
                    result++;

                    string ioldstyle = "{{" + oldname + "}}";
                    string inewstyle = "{{" + newname + "}}";

                    string ioldstyle2 = "[[" + oldname + "]]";
                    string inewstyle2 = "[[" + newname + "]]";

                    // Replace rewrites every occurrence at once, so later instances in the same
                    // Run find their text already rewritten.
                    string itext = text.Replace( ioldstyle, inewstyle );

                    itext = itext.Replace( ioldstyle2, inewstyle2 );

                    if ( vi.Object is ContentControl )
                    {
                        ( vi.Object as ContentControl ).Content = itext;
                    }
                    else
                    if ( vi.Object is Run )
                    {
                        ( vi.Object as Run ).Text = itext;
                    }
                    else
                    {
                        throw new NotSupportedException(  );
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Leaves _mUsedRegex set to _mAllRegex for later ResolveVariables(string) calls; the
        /// assignment happens when this method is called, before the lazy sequence is iterated.
        /// </summary>
        public IEnumerable< VariableInstance > EnumerateVariables( DependencyObject root )
        {
            this._mUsedRegex = this._mAllRegex;
            return this.EnumerateVariables1( root );
        }

        /// <summary>
        /// Rewrites markers according to Conversion: CompileTimeToRuntime turns [[v]] into {{v}},
        /// and RuntimeTimeToCompileTime turns {{v}} into [[v]]. Under CompileTimeToRuntime, a Run
        /// reading "Hi [[User]]" becomes "Hi {{User}}".
        /// </summary>
        public int ConvertVariables( DependencyObject file )
        {
            int result = 0;

            // None leaves the tree untouched and reports 0.
            if ( this.Conversion == VariableConversion.None )
                return result;

            foreach ( VariableInstance vi in this.EnumerateVariables( file ) )
            {
                // The text is read from the object again for each instance, so when a Run holds
                // several variables each conversion builds on the previous one.
                string text = null;

                if ( vi.Object is Run )
                {
                    text = ( vi.Object as Run ).Text;
                }
                else
                if ( vi.Object is ContentControl )
                {
                    text = ( vi.Object as ContentControl ).Content.ToString( );
                }

                string v;

                v = vi.Variable;

                if ( vi.Variable.EqualsIgnoreCase( v ) )
                {
                    // Each instance adds one here, and one more below when its text actually
                    // changes.
                    result++;

                    string itext = text;

                    string vcrstyle = v;

                    string ioldstyle = "[[" + v + "]]";
                    string inewstyle = "{{" + vcrstyle + "}}";

                    string ioldstyle2 = "{{" + v + "}}";
                    string inewstyle2 = "[[" + vcrstyle + "]]";

                    if ( this.Conversion == VariableConversion.CompileTimeToRuntime )
                    {
                        itext = text.Replace( ioldstyle, inewstyle );
                    }
                    else
                    if ( this.Conversion == VariableConversion.RuntimeTimeToCompileTime )
                    {
                        itext = text.Replace( ioldstyle2, inewstyle2 );
                    }

                    // Assigning only on change avoids rewriting Text or Content when the marker is
                    // already in the target style.
                    if ( itext != text )
                    {
                        result++;

                        if ( vi.Object is Run )
                        {
                            ( vi.Object as Run ).Text = itext;
                        }
                        else
                        if ( vi.Object is ContentControl )
                        {
                            ( vi.Object as ContentControl ).Content = itext;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Resolves every marker that _mUsedRegex finds in a string. It returns the new string, a
        /// looked-up element, or null when nothing changed, and null lets callers keep the original
        /// value. If the regex matches {{Count}} and Count looks up as 5, "Total: {{Count}}" yields
        /// "Total: 5"; an unknown name leaves the text as is and gives null.
        /// </summary>
        public override object ResolveVariables( string input )
        {
            int result = 0;

            // Every "{}" is stripped and counted as a change, so the caller gets the stripped
            // string even when no variable resolves.
            if ( input.Contains( "{}" ) )
            {
                input = input.Replace( "{}", "" );
                result++;
            }

            // The Match chain belongs to the original string, and NextMatch keeps scanning it
            // after input is rewritten, so text inserted by a replacement is not searched again in
            // this call.
            Match m = this._mUsedRegex.Match( input );

            while ( m.Success )
            {
                string variable = m.Value;

                // Unwrap(2) turns the full match into the name handed to LookupVariable.
                variable = variable.Unwrap( 2 );

                object v = this.LookupVariable( variable );

                if ( v != null )
                {
                    // An element cannot be embedded in text, so it is returned on its own and the
                    // rest of the string, other markers included, is dropped; callers then place
                    // the element where the text was.
                    if ( v is FrameworkElement
                        || v is FrameworkContentElement
                        )
                    {
                        return v;
                    }

                    string text = Value.GetStringValue( v, string.Empty );

                    result++;

                    // Replace substitutes every occurrence of this marker at once; when the same
                    // marker is matched again later, nothing is left to replace.
                    input = input.Replace( m.Value, text );
                }

                m = m.NextMatch( );
            }

            if ( result > 0 )
                return input;

            return null;
        }

        /// <summary>
        /// Picks the regex for the current Mode before the walk: Runtime uses the runtime regex and
        /// any other mode the compile-time one. Every ResolveVariables(string) call made during the
        /// walk uses this choice.
        /// </summary>
        public int ResolveVariables( DependencyObject root )
        {
            if ( this.Mode == CompileMode.Runtime )
            {
                this._mUsedRegex = this._mRuntimeTimeRegex;
            }
            else
            {
                this._mUsedRegex = this._mCompileTimeRegex;
            }

            int result = this.ResolveVariables1( root );

            return result;
        }


        /// <summary>
        /// Lazily yields variable instances depth-first: first those in the node's own Hyperlink
        /// URI, string content or Run text, then those of each logical child. A Hyperlink's
        /// instances are built on a VariableOwner holding the NavigateUri PropertyInfo, so their
        /// Object is the owner rather than the hyperlink.
        /// </summary>
        private IEnumerable< VariableInstance > EnumerateVariables1( DependencyObject node )
        {
            {
                Hyperlink test = node as Hyperlink;

                if ( test != null && test.NavigateUri != null )
                {
                    VariableOwner o = new VariableOwner( test, test.GetType( ).GetProperty( "NavigateUri" ) );

                    foreach ( VariableInstance v in this.EnumerateVariables( o, test.NavigateUri.ToString( ) ) )
                    {
                        yield return v;
                    }
                }
            }

            {
                ContentControl test = node as ContentControl;

                if ( test != null )
                {
                    // Non-string content, such as a nested element, is not scanned here; it is
                    // reached, if at all, through the logical-children walk below.
                    if ( test.Content is string )
                    {
                        foreach ( VariableInstance v in this.EnumerateVariables( node, test.Content as string ) )
                        {
                            yield return v;
                        }
                    }
                }
            }

            {
                Run test = node as Run;

                if ( test != null )
                {
                    foreach ( VariableInstance v in this.EnumerateVariables( node, test.Text ) )
                    {
                        yield return v;
                    }
                }
            }

            foreach ( DependencyObject f in node.EnumerateLogicalChildren< DependencyObject >( ) )
            {
                foreach ( VariableInstance v in this.EnumerateVariables1( f ) )
                {
                    yield return v;
                }
            }
        }

        /// <summary>
        /// Resolves markers in one node and its subtree in place and returns the number of
        /// replacements. Nodes it inserts are resolved by recursive calls, and the node itself may
        /// be removed from the tree.
        /// </summary>
        public int ResolveVariables1( DependencyObject node )
        {
            int result = 0;

            {
                Hyperlink test = node as Hyperlink;

                if ( test != null && test.NavigateUri != null )
                {
                    // The "as string" cast discards an element result, so the URI changes only
                    // when resolution yields text.
                    string nuri = this.ResolveVariables( test.NavigateUri.OriginalString ) as string;

                    if ( nuri != null )
                    {
                        string ivs = "variable:";

                        // A resolved value beginning with "variable:" loses that prefix before
                        // becoming the new URI; RelativeOrAbsolute accepts both relative paths and
                        // full URIs.
                        if ( nuri.StartsWith( ivs ) )
                        {
                            nuri = nuri.Substring( ivs.Length );
                        }

                        test.NavigateUri = new Uri( nuri, UriKind.RelativeOrAbsolute );
                        result++;
                    }
                }
            }

            {
                ContentControl test = node as ContentControl;

                if ( test != null )
                {
                    if ( test.Content is string )
                    {
                        object content = this.ResolveVariables( test.Content as string );

                        if ( content != null )
                        {
                            // Content receives either the substituted string or a whole element
                            // returned by the resolver.
                            test.Content = content;
                            result++;
                        }
                    }
                }
            }

            {
                TextBlock test = node as TextBlock;

                if ( test != null )
                {
                    // Inlines are snapshotted with ToArray because resolving a Run can replace it
                    // with several siblings; the early return skips the generic child walk for
                    // TextBlocks.
                    foreach ( Inline n in test.Inlines.ToArray( ) )
                    {
                        result += this.ResolveVariables1( n );
                    }

                    return result;
                }
            }

            {
                Run test = node as Run;

                if ( test != null )
                {
                    string cstart = "{{";
                    string cend = "}}";

                    // Compile-time markers use [[ ]]; every other mode uses {{ }}.
                    if ( this.Mode == CompileMode.Compiletime )
                    {
                        cstart = "[[";
                        cend = "]]";
                    }

                    // A run holding both delimiters is split so each marker sits in its own Run
                    // and can be replaced by an element without losing the text around it.
                    if ( test.Text.Contains( cstart ) && test.Text.Contains( cend ) )
                    {
                        // Tokenize
                        List< Run > tokens = new List< Run >( );

                        StringBuilder sb = new StringBuilder( );

                        // depthDetect counts open delimiters so nested markers stay in one token.
                        // Text is flushed as a token only when an opening pair starts at depth 1
                        // or a closing pair brings depth back to 0. In compile-time mode, "a [[X]]
                        // b" yields the tokens "a ", "[[X]]" and " b".
                        int depthDetect = 0;

                        for ( int n = 0; n < test.Text.Length; n++ )
                        {
                            // An opening pair is detected at its first character; its second
                            // character is appended by the generic path on the next pass.
                            if ( n < test.Text.Length - 1 && test.Text[ n ] == cstart[ 0 ] && test.Text[ n + 1 ] == cstart[ 1 ] )
                            {
                                depthDetect++;

                                if ( sb.Length > 0 && depthDetect == 1 )
                                {
                                    Run r = new Run( sb.ToString( ) );
                                    tokens.Add( r );
                                    sb = new StringBuilder( );
                                }

                                sb.Append( test.Text[ n ] );
                                continue;
                            }

                            // A closing pair is detected at its second character, so its first
                            // character was already appended on the previous pass.
                            if ( n > 0 && test.Text[ n ] == cend[ 1 ] && test.Text[ n - 1 ] == cend[ 0 ] )
                            {
                                sb.Append( test.Text[ n ] );

                                depthDetect--;

                                if ( sb.Length > 0 && depthDetect == 0 )
                                {
                                    Run r = new Run( sb.ToString( ) );
                                    tokens.Add( r );
                                    sb = new StringBuilder( );
                                }

                                continue;
                            }

                            sb.Append( test.Text[ n ] );
                        }

                        // Text after the last marker becomes the final token.
                        if ( sb.Length > 0 )
                        {
                            Run r = new Run( sb.ToString( ) );
                            tokens.Add( r );
                            sb = new StringBuilder( );
                        }

                        // A single token means the run is one whole marker or plain text, so it
                        // falls through to direct resolution below.
                        if ( tokens.Count > 1 )
                        {
                            // Each token is inserted directly after the original run, so reversing
                            // first puts them in their original order. Each new run is resolved at
                            // once, and the original run is removed afterwards.
                            tokens.Reverse( );

                            foreach ( Run r in tokens )
                            {
                                test.SiblingInlines.InsertAfter( test, r );

                                result += this.ResolveVariables1( r );
                            }

                            test.SiblingInlines.Remove( test );

                            return result;
                        }
                    }

                    {
                        // A string result replaces the run's text; any other result replaces the
                        // run itself.
                        object v = this.ResolveVariables( test.Text );

                        if ( v != null )
                        {
                            if ( v is string )
                            {
                                test.Text = (string) v;
                                result++;
                                return result;
                            }

                            // _mValueStack holds the values currently being expanded. A value
                            // already on it, compared by reference, is skipped, which stops a
                            // value that refers to itself from expanding forever; the finally
                            // block pops it on every exit path.
                            if ( _mValueStack.FirstOrDefault( p => ( p == v ) ) != null )
                                return result;

                            this._mValueStack.Push( v );

                            try
                            {
                                if ( v is UIElement )
                                {
                                    // A UIElement cannot sit directly in inline content, so it is
                                    // wrapped in an InlineUIContainer that takes the run's place.
                                    InlineUIContainer container = new InlineUIContainer( );

                                    container.Child = v as UIElement;

                                    test.SiblingInlines.InsertAfter( test, container );
                                    test.SiblingInlines.Remove( test );

                                    result++;

                                    return result;
                                }


                                if ( v is Inline )
                                {
                                    test.SiblingInlines.InsertAfter( test, v as Inline );
                                    test.SiblingInlines.Remove( test );

                                    result++;

                                    // The inserted Inline is compiled in full, conditions and
                                    // conversion included, since it may hold markers of its own.
                                    result += this.Compile( v as Inline );

                                    return result;
                                }


                                if ( v is Block )
                                {
                                    // A Block cannot live inside a Paragraph. So the Clone result
                                    // is compiled in a temporary FlowDocument, its blocks are
                                    // moved in front of the paragraph holding the run, and that
                                    // paragraph is removed along with any other text it held.
                                    FlowDocument d = new FlowDocument( );
                                    d.Blocks.Add( ( v as Block ).Clone<Block>( ) );

                                    this.Compile( d );

                                    Paragraph p = node.FindVisualAncestor< Paragraph >( );

                                    foreach ( Block b in d.Blocks.Reverse( ).ToArray( ) )
                                    {
                                        // Each block is detached from the temporary document
                                        // first, because a block can belong to only one
                                        // collection.
                                        b.RemoveFromLogicalParent( );
                                        p.SiblingBlocks.InsertBefore( p, b );
                                    }

                                    p.SiblingBlocks.Remove( p );

                                    result++;

                                    return result;
                                }

                                if ( v is FlowDocument )
                                {
                                    // Works like the Block case, but every block of the cloned
                                    // document is moved out before the enclosing paragraph is
                                    // removed.
                                    FlowDocument d = ( v as FlowDocument ).Clone<FlowDocument>( );

                                    this.Compile( d );

                                    Paragraph p = node.FindVisualAncestor< Paragraph >( );

                                    foreach ( Block b in d.Blocks.Reverse( ).ToArray( ) )
                                    {
                                        b.RemoveFromLogicalParent( );
                                        p.SiblingBlocks.InsertBefore( p, b );
                                    }

                                    p.SiblingBlocks.Remove( p );

                                    result++;

                                    return result;
                                }
                            }
                            finally
                            {
                                this._mValueStack.Pop( );
                            }
                        }
                    }
                }
            }

            // Reached for nodes not handled above and for resolved values of other types; ToList
            // snapshots the children because resolving one may replace or remove it.
            foreach ( DependencyObject dc in node.EnumerateLogicalChildren< DependencyObject >( ).ToList( ) )
            {
                result += this.ResolveVariables1( dc );
            }

            return result;
        }

        public IEnumerable< ConditionInstance > EnumerateConditions( DependencyObject file )
        {
            return this.EnumerateConditions1( file );
        }

        /// <summary>
        /// Yields one ConditionInstance per condition name, the node's own first and then its
        /// descendants' depth-first; a node whose list is null contributes nothing.
        /// </summary>
        private IEnumerable< ConditionInstance > EnumerateConditions1( DependencyObject root )
        {
            ConditionList cl = root.GetXamlConditions( );

            if ( cl != null )
            {
                foreach ( string c in cl )
                {
                    yield return new ConditionInstance( root, c );
                }
            }

            foreach ( DependencyObject child in root.EnumerateLogicalChildren< DependencyObject >( ) )
            {
                foreach ( ConditionInstance c in this.EnumerateConditions( child ) )
                {
                    yield return c;
                }
            }

        }


        /// <summary>
        /// Each condition yields its own instance, so an element with several conditions is visited
        /// once per condition. The result rises for each visit whose Rename reports a change, and
        /// the renamed list is then stored back with SetXamlConditions.
        /// </summary>
        public int RenameConditions( DependencyObject file, string oldname, string newname )
        {
            int result = 0;

            foreach ( ConditionInstance ci in this.EnumerateConditions( file ) )
            {
                DependencyObject o = ci.Object as DependencyObject;

                if ( o != null )
                {
                    ConditionList ncl = o.GetXamlConditions( );

                    if ( ncl.Rename( oldname, newname ) > 0 )
                    {
                        o.SetXamlConditions( ncl );
                        result++;
                    }
                }
                else
                {
                    new NotSupportedException( );
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a form control for names starting with "Control:", ignoring case. The segment
        /// after the prefix picks the kind, and the rest is parsed into settings such as Width,
        /// Height and Name; unknown kinds and all other names go to the base lookup.
        /// </summary>
        protected override object LookupDefaultVariable1( string name )
        {
            if ( name.StartsWithIgnoreCase( "Control:" ) )
            {
                string item = name.ToEndFrom( ':' ).UpToCharacter( ':', 0 );

                string dstr = name.ToEndFrom( ':' ).ToEndFrom( ':' );

                CustomStringDictionary items = new CustomStringDictionary( dstr, StringParseMethod.EscapedPipe );

                // Button kinds set a style reference and an Action extended property. Width,
                // Height and Name are applied only when their keys are present, so a button
                // without them keeps WPF's automatic size.
                if ( item.EqualsIgnoreCase( "Submit") )
                {
                    Button b = new Button( );
                    b.Content = "Submit";
                    b.SetStyleReference( "SubmitButton" );
                    b.SetExtendedProperty( "Action", "Submit" );

                    if ( items.GetString( "Width", null ) != null )
                        b.Width = items.GetInt( "Width", 75 );

                    if ( items.GetString( "Height", null ) != null )
                        b.Height = items.GetInt( "Height", 32 );

                    if ( items.GetString( "Name", null ) != null )
                        b.Name = items.GetString( "Name", null );

                    return b;
                }

                if ( item.EqualsIgnoreCase( "Next" ) )
                {
                    Button b = new Button( );
                    b.SetStyleReference( "NextButton" );
                    b.SetExtendedProperty( "Action", "Next" );

                    if ( items.GetString( "Width", null ) != null )
                        b.Width = items.GetInt( "Width", 75 );

                    if ( items.GetString( "Height", null ) != null )
                        b.Height = items.GetInt( "Height", 32 );

                    if ( items.GetString( "Name", null ) != null )
                        b.Name = items.GetString( "Name", null );

                    return b;
                }

                if ( item.EqualsIgnoreCase( "Previous" ) )
                {
                    Button b = new Button( );
                    b.SetStyleReference( "PreviousButton" );
                    b.SetExtendedProperty( "Action", "Previous" );

                    if ( items.GetString( "Width", null ) != null )
                        b.Width = items.GetInt( "Width", 75 );

                    if ( items.GetString( "Height", null ) != null )
                        b.Height = items.GetInt( "Height", 32 );

                    if ( items.GetString( "Name", null ) != null )
                        b.Name = items.GetString( "Name", null );

                    return b;
                }

                if ( item.EqualsIgnoreCase( "Finish" ) )
                {
                    Button b = new Button( );
                    b.Content = "Finish";
                    b.SetStyleReference( "GotoSubmitPageButton" );
                    b.SetExtendedProperty( "Action", "GotoSubmitPage" );

                    if ( items.GetString( "Width", null ) != null )
                        b.Width = items.GetInt( "Width", 75 );

                    if ( items.GetString( "Height", null ) != null )
                        b.Height = items.GetInt( "Height", 32 );

                    if ( items.GetString( "Name", null ) != null )
                        b.Name = items.GetString( "Name", null );

                    return b;
                }

                if ( item.EqualsIgnoreCase( "Textbox" ) )
                {
                    TextBox b = new TextBox( );

                    // Unlike the buttons, a text box always gets a width, 75 unless the settings
                    // give another.
                    b.Width = items.GetInt( "Width", 75 );
                    

                    if ( items.GetString( "Height", null ) != null )
                        b.Height = items.GetInt( "Height", 32 );

                    if ( items.GetString( "Name", null ) != null )
                        b.Name = items.GetString( "Name", null );

                    return b;
                }

                if ( item.EqualsIgnoreCase( "Textarea" ) )
                {
                    TextBox b = new TextBox( );


                    // A text area always gets a size, 150 by 75 by default, and AcceptsReturn so
                    // Enter inserts new lines.
                    b.Width = items.GetInt( "Width", 150 );
                    b.Height = items.GetInt( "Height", 75 );

                    b.AcceptsReturn = true;

                    if ( items.GetString( "Name", null ) != null )
                        b.Name = items.GetString( "Name", null );

                    return b;
                }

                if ( item.EqualsIgnoreCase( "Radio" ) )
                {
                    RadioButton b = new RadioButton( );
                    
                    if ( items.GetString( "Name", null ) != null )
                        b.Name = items.GetString( "Name", null );

                    if ( items.GetString( "GroupName", null ) != null )
                        b.GroupName = items.GetString( "GroupName", null );

                    // When the settings text has no "Content=" key, the whole settings text
                    // becomes the label, so a plain caption needs no key.
                    if ( dstr.Contains( "Content=" ) )
                    {
                        b.Content = items.GetString( "Content", null );
                    }
                    else
                    {
                        b.Content = dstr;
                    }

                    return b;
                }

                if ( item.EqualsIgnoreCase( "CheckBox" ) )
                {
                    CheckBox b = new CheckBox( );

                    if ( items.GetString( "Name", null ) != null )
                        b.Name = items.GetString( "Name", null );

                    if ( dstr.Contains( "Content=" ) )
                    {
                        b.Content = items.GetString( "Content", null );
                    }
                    else
                    {
                        b.Content = dstr;
                    }

                    return b;
                }

                if ( item.EqualsIgnoreCase( "Combobox" ) )
                {
                    ComboBox cb = new ComboBox( );

                    string dstr2 = dstr;

                    if ( items.GetString( "Name", null ) != null )
                        cb.Name = items.GetString( "Name", null );

                    // MinWidth defaults to 75 and Width to NaN, which WPF treats as automatic
                    // width.
                    cb.MinWidth = items.GetDouble( "MinWidth", 75 );
                    cb.Width = items.GetDouble( "Width", double.NaN );

                    // Items come from the Items key when "Items=" is present, otherwise from the
                    // whole settings text. They are split with StringParseMethod.EscapedComma into
                    // one ComboBoxItem each.
                    if ( dstr.Contains( "Items=" ) )
                    {
                        dstr2 = items.GetString( "Items", null );
                    }

                    StringList items2 = new StringList( dstr2, StringParseMethod.EscapedComma );

                    foreach ( string its in items2 )
                    {
                        ComboBoxItem cbi = new ComboBoxItem( );
                        cbi.Content = its;

                        cb.Items.Add( cbi );
                    }

                    return cb;
                }

                if ( item.EqualsIgnoreCase( "Listbox" ) )
                {
                    ListBox cb = new ListBox( );

                    string dstr2 = dstr;

                    // Uses the same sizing defaults and item parsing as the combo box, with
                    // ListBoxItem entries.
                    cb.MinWidth = items.GetDouble( "MinWidth", 75 );
                    cb.Width = items.GetDouble( "Width", double.NaN );

                    if ( items.GetString( "Name", null ) != null )
                        cb.Name = items.GetString( "Name", null );

                    if ( dstr.Contains( "Items=" ) )
                    {
                        dstr2 = items.GetString( "Items", null );
                    }

                    StringList items2 = new StringList( dstr2, StringParseMethod.EscapedComma );

                    foreach ( string its in items2 )
                    {
                        ListBoxItem cbi = new ListBoxItem( );
                        cbi.Content = its;

                        cb.Items.Add( cbi );
                    }

                    return cb;
                }
            }

            // Reached for every name that is not a recognised "Control:" kind.
            return base.LookupDefaultVariable1( name );
        }
    }
}
