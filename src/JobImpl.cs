/*
 * Builds an in-memory model of a job: procedures holding ordered lists of statements, call
 * statements that point at procedures or library targets, and post statements that can be
 * rewritten against a symbol table. Each statement's Access, and Procedure.Access, first throws
 * BuilderOperationAbortedException if the visitor's AbortVisit is set, then calls the visitor's
 * matching Visit overload. A Procedure then walks its statements in order and closes with
 * EndVisit, and a call statement walks its target right after itself. JobDebugPrinter is one such
 * visitor: it appends an indented text line for each visited element to a shared StringBuilder and
 * returns the text. Post statements produce reduced copies through Reduce rather than changing
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Visitor that renders a job as indented text. Deriving from MarshalByRefObject lets it be
    /// used by reference across application domain boundaries.
    /// </summary>
    internal class JobDebugPrinter : MarshalByRefObject, IJobVisitor
    {
        /// <summary>
        /// Output buffer shared by every Visit method. GetDebugString replaces it when it already
        /// holds text, so each call returns only the text of the latest walk.
        /// </summary>
        StringBuilder sb;

        /// <summary>
        /// Nesting level. It starts at zero by default, goes up in DoIndent and down in DoDedent,
        /// and the depth and prefix fields are always recomputed from it.
        /// </summary>
        int indentationCount;
        int indentationDepth;
        /// <summary>
        /// Spaces per level, set to 3 in the constructor, so level 2 gives a depth of 6 and a
        /// prefix of six spaces.
        /// </summary>
        int indentationFactor;
        /// <summary>
        /// Prefix written before each appended line. It is rebuilt whenever the level changes, so
        /// the Visit methods only read it.
        /// </summary>
        string indentationStr;

        public JobDebugPrinter()
        {
            this.sb = new StringBuilder();
            // Starting at depth zero with an empty prefix means the Job header and its brace line
            // have no indentation.
            indentationDepth = 0;
            indentationFactor = 3;
            indentationStr = string.Empty;
        }

        /// <summary>
        /// Runs the job through this visitor and returns what was appended. Only the buffer is
        /// reset between calls. The indentation level carries over from the previous walk, and it
        /// is back at zero only when every Procedure visit was matched by its EndVisit.
        /// </summary>
        public string GetDebugString( Job job )
        {
            // A fresh builder is made only when the old one has content; an empty one is reused as
            // is.
            if ( 0 < sb.Length )
            {
                sb = new StringBuilder();
            }

            //access the job, building up 'sb'
            job.Access( this );
            //return the accumulated string
            return sb.ToString();
        }

        #region IJobVisitor Members
        /// <summary>
        /// Every statement's Access and Procedure.Access check this before visiting. This printer
        /// never sets it, so it stays false and the walk is never stopped from here.
        /// </summary>
        public bool AbortVisit { get; private set; }

        /// <summary>
        /// Opens the job block at the current prefix, which is empty at the start of a first walk.
        /// </summary>
        public void Visit( Job job )
        {
            sb.Append( string.Format( "{0}Job {1}\n", indentationStr, job.Name ) );
            // The doubled brace is a format escape, so this line prints the prefix followed by a
            // single opening brace.
            sb.Append( string.Format( "{0}{{\n", indentationStr ) );
        }

        public void EndVisit( Job job )
        {
            // The tripled closing braces format as one literal closing brace, so the line reads,
            // for example, "} //End Job Name".
            sb.Append( string.Format( "{0}}} //End Job {1}\n", indentationStr, job.Name ) );
        }

        /// <summary>
        /// Indents once for the header and once more for the body, so a procedure's statements sit
        /// one level deeper than its name. Called at level 0 for a procedure Foo taking an Int32 a
        /// and a String b, it writes three spaces and "Foo( System.Int32 a, System.String b )",
        /// then a three-space brace line, and leaves the level at 2 with a six-space prefix.
        /// </summary>
        public void Visit( Procedure procedure )
        {
            DoIndent();
            sb.Append( string.Format( "{0}{1}( ", indentationStr, procedure.Name ) );
            // Parameters is read without a null check, so the procedure must carry a parameter
            // array, even an empty one.
            if ( 0 != procedure.Parameters.Length )
            {
                // Each parameter is written as type, space, name, then a comma and a space.
                foreach ( IParameter p in procedure.Parameters )
                {
                    sb.Append( string.Format( "{0} {1}, ", p.Type, p.Name ) );
                }
                //remove the trialing "," and append the last ")"
                sb.Remove( sb.ToString().LastIndexOf( ',' ), 2 );
                // The removal just before this line finds the last comma in the whole buffer,
                // which is always the one just written, and drops it with its following space, so
                // two parameters end as "a, b" before the closing parenthesis.
                sb.Append( " )\n" );
            }
            else
            {
                // With no parameters the header reads "Name( )", because the opening text already
                // ended with a space.
                sb.Append( ")\n" );
            }
            sb.Append( string.Format( "{0}{{\n", indentationStr ) );
            DoIndent();
        }

        /// <summary>
        /// Undoes the two levels added by Visit(Procedure): the closing brace is written at the
        /// header's level, then the level drops back to where the procedure was entered.
        /// </summary>
        public void EndVisit( Procedure procedure )
        {
            DoDedent();
            sb.Append( string.Format( "{0}}}\n", indentationStr ) );
            DoDedent();
        }

        public void Visit( StatementProcedureReturn procedureReturn )
        {
            // StatementProcedureReturn.ToString is fixed text, so this line always reads
            // "ProcedureReturn: return statement" after the prefix.
            sb.Append( string.Format( "{0}ProcedureReturn: {1}\n", indentationStr, procedureReturn.ToString() ) );
        }

        /// <summary>
        /// This and the Visit overloads after it each write one line: the current prefix plus the
        /// statement's own ToString. For a call, the lines of the called procedure follow, because
        /// StatementGenericCall.Access walks the target after visiting itself.
        /// </summary>
        public void Visit( StatementGenericCall statement )
        {
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }

        public void Visit( StatementBuilderOperation statement )
        {
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }

        public void Visit( StatementSet statement )
        {
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }

        public void Visit( StatementPostSet statement )
        {
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }

        public void Visit( StatementAssert statement )
        {
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }

        public void Visit( StatementPostAssert statement )
        {
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }

        public void Visit( StatementLoop statement )
        {
            // Only the loop header is printed. StatementLoop.Access does not walk StatementBody,
            // so body statements never reach this visitor through it. The same holds for the If,
            // While and LoopDevices overloads below.
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }

        public void Visit( StatementPostLoop statement )
        {
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }

        public void Visit( StatementIf statement )
        {
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }

        public void Visit( StatementPostIf statement )
        {
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }

        public void Visit( StatementWaitWriteback statement )
        {
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }

        public void Visit( StatementWhile statement )
        {
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }

        public void Visit( StatementPostWhile statement )
        {
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }

        public void Visit( StatementLoopDevices statement )
        {
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }

        public void Visit( StatementPostStreamWrite statement )
        {
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }

        public void Visit( StatementLog statement )
        {
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }

        public void Visit( StatementPostLog statement )
        {
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }

        public void Visit( StatementMessage statement )
        {
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }

        public void Visit( StatementPostMessage statement )
        {
            sb.Append( string.Format( "{0}{1}\n", indentationStr, statement.ToString() ) );
        }
        #endregion

        /// <summary>
        /// Raises the level by one and recomputes depth and prefix; going from level 1 gives a
        /// depth of 2 * 3 = 6.
        /// </summary>
        void DoIndent()
        {
            indentationCount++;
            indentationDepth = indentationCount * indentationFactor;
            indentationStr = new string( ' ', indentationDepth );
        }

        /// <summary>
        /// Calls must stay paired with earlier DoIndent calls. A level below zero gives a negative
        /// count, and the string constructor throws ArgumentOutOfRangeException for that.
        /// </summary>
        void DoDedent()
        {
            indentationCount--;
            indentationDepth = indentationCount * indentationFactor;
            indentationStr = new string( ' ', indentationDepth );
        }
    }


    /// <summary>
    /// Procedure element
    /// </summary>
    [global::System.Serializable]
    public class Procedure : MarshalByRefObject, IProcedure, IDisposable, ICallTarget, IVisitableJobElement
    {
        /// <summary>
        /// Statements in execution order. Every add appends to the end, and Access walks the list
        /// from first to last.
        /// </summary>
        private LinkedList<IStatement> _statementNodes;
        private string _name;
        /// <summary>
        /// Formal parameters in declared order, kept as the exact array passed in; Parameters
        /// returns this same array.
        /// </summary>
        private IParameter[] _formalParameterListByPosition;
        /// <summary>
        /// Name lookup built from the positional array on the first GetParameter or
        /// ContainsParameter call and reused after that. It is not rebuilt if the array's contents
        /// change later.
        /// </summary>
        private Dictionary<string, IParameter> _formalParameterListByName;

        /// <summary>
        /// Constructor
        /// </summary>
        internal Procedure( string procedureName, params IParameter[] formalParameterList )
        {
            // Assigning through the Name setter turns a null name into an empty string. ReadOnly
            // is still false at this point, so the setter's check passes.
            this.Name = procedureName;
            _statementNodes = new LinkedList<IStatement>();
            // Passing only a name gives an empty array here. An explicit null is stored as null,
            // and GetParameter and ContainsParameter then treat the procedure as having no
            // parameters.
            _formalParameterListByPosition = formalParameterList;
            _formalParameterListByName = null;
        }

        /// <summary>
        /// Another Constructor
        /// </summary>
        internal Procedure( string procedureName, LinkedList<IStatement> statements, params IParameter[] formalParameterList )
            : this( procedureName, formalParameterList )
        {
            // The chained constructor has already made an empty list, and the caller's list
            // replaces it, so a null list is refused rather than stored.
            if ( null == statements )
            {
                throw new JobInvalidException( "Procedure(): statements argument to constructor is null" );
            }
            // The list is stored by reference, so statements the caller adds to it later also
            // appear in this procedure.
            _statementNodes = statements;
        }

        public override string ToString()
        {
            return this.ToSignatureString();
        }

        /// <summary>
        /// Returns "Name( input 1, input 2 )"
        /// </summary>
        public string ToSignatureString()
        {
            // Name can be null here only after Dispose, because the setter maps null to an empty
            // string.
            return string.Format( "{0}({1})", Name != null ? Name : "(null name)", CollectionUtils.ObjectArrayToString( _formalParameterListByPosition ) );
        }

        public void AddStatement( IStatement statement )
        {
            // Once ReadOnly is set, renaming and every method that adds a statement throw
            // JobReadOnlyException before changing anything.
            if ( ReadOnly )
            {
                throw new JobReadOnlyException( string.Format( "Modifying the {0} procedure is not allowed. Job is currently marked as Read Only after execution.", this.Name ) );
            }

            if ( null == statement )
            {
                throw new JobInvalidException( "AddStatement(): statement argument is null" );
            }

            // The lock is taken on the statement list itself.
            lock ( _statementNodes )
            {
                _statementNodes.AddLast( statement );
            }
        }

        #region IProcedure Members

        /// <summary>
        /// ReadOnly has a public setter, so it can be cleared again after being set; nothing in
        /// this class sets it.
        /// </summary>
        public bool ReadOnly { get; set; }

        public ECallType CallTargetType
        {
            get { return ECallType.Procedure; }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if ( ReadOnly )
                {
                    throw new JobReadOnlyException( string.Format( "Modifying the {0} procedure is not allowed. Job is currently marked as Read Only after execution.", this.Name ) );
                }

                // A null value is stored as an empty string, so Name never returns null before
                // Dispose.
                if ( null != value )
                {
                    _name = value;
                }
                else
                {
                    _name = string.Empty;
                }
            }
        }

        /// <summary>
        /// The formal parameter list passed on construction
        /// </summary>
        public IParameter[] Parameters
        {
            get { return _formalParameterListByPosition; }
        }

        /// <summary>
        /// Returns the named parameter from the formal parameter list
        /// </summary>
        public IParameter GetParameter( string name )
        {
            // With no formal list at all, every name is reported as not found.
            if ( null == _formalParameterListByPosition )
            {
                throw new ParameterNotValidException( "the specified parameter is not in the formal parameter list of this procedure" );
            }

            if ( null == _formalParameterListByName )
            {
                // The dictionary is built once and sized to the parameter count. If two parameters
                // share a name, the indexer assignment keeps the later one.
                _formalParameterListByName = new Dictionary<string, IParameter>( _formalParameterListByPosition.Length );
                foreach ( IParameter p in _formalParameterListByPosition )
                {
                    _formalParameterListByName[p.Name] = p;
                }
            }

            // A null name makes ContainsKey throw ArgumentNullException instead of this method's
            // own exception.
            if ( !_formalParameterListByName.ContainsKey( name ) )
            {
                throw new ParameterNotValidException( "the specified parameter is not in the formal parameter list of this procedure" );
            }

            return _formalParameterListByName[name];
        }

        /// <summary>
        /// Uses the same lazily built lookup as GetParameter, but reports a missing list or a
        /// missing name as false instead of throwing.
        /// </summary>
        public bool ContainsParameter( string name )
        {
            if ( null == _formalParameterListByPosition )
            {
                return false;
            }

            if ( null == _formalParameterListByName )
            {
                _formalParameterListByName = new Dictionary<string, IParameter>( _formalParameterListByPosition.Length );
                foreach ( IParameter p in _formalParameterListByPosition )
                {
                    _formalParameterListByName[p.Name] = p;
                }
            }

            if ( _formalParameterListByName.ContainsKey( name ) )
            {
                return true;
            }
            return false;
        }

        public void AddCall( IProcedure procedure )
        {
            // The cast picks the IExpression overload, so the call is stored with a null argument
            // list typed as expressions, and no argument check runs.
            this.AddCall( procedure, (IExpression[])null );
        }

        /// <summary>
        /// These arguments are actual values. The StatementGenericCall constructor checks their
        /// count and types against the target's formal parameters and throws
        /// InvalidArgumentException on any mismatch.
        /// </summary>
        public void AddCall( IProcedure procedure, params object[] parameterValues )
        {
            if ( ReadOnly )
            {
                throw new JobReadOnlyException( string.Format( "Modifying the {0} procedure is not allowed. Job is currently marked as Read Only after execution.", this.Name ) );
            }

            // The as cast yields null for a procedure that is not an ICallTarget, and the
            // StatementGenericCall constructor then throws ArgumentNullException.
            _statementNodes.AddLast( new StatementGenericCall( procedure as ICallTarget, parameterValues, EArgumentType.Actual, null ) );
        }

        public void AddCall( IProcedure procedure, params IExpression[] expressionArguments )
        {
            if ( ReadOnly )
            {
                throw new JobReadOnlyException( string.Format( "Modifying the {0} procedure is not allowed. Job is currently marked as Read Only after execution.", this.Name ) );
            }

            // Expression arguments are stored without any count or type check.
            _statementNodes.AddLast( new StatementGenericCall( procedure as ICallTarget, expressionArguments, EArgumentType.IExpression, null ) );
        }

        public void AddProcedureReturn()
        {
            if ( ReadOnly )
            {
                throw new JobReadOnlyException( string.Format( "Modifying the {0} procedure is not allowed. Job is currently marked as Read Only after execution.", this.Name ) );
            }

            // The return marker carries no data of its own.
            _statementNodes.AddLast( new StatementProcedureReturn() );
        }

        /// <summary>
        /// accessor for visitor pattern
        /// </summary>
        public void Access( IJobVisitor visitor )
        {
            // AbortVisit is checked once before the procedure is visited and again before each
            // statement, so an abort set by a visitor during the walk stops it at the next
            // statement boundary.
            if ( visitor.AbortVisit )
            {
                throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from Procedure.Access()" );
            }

            // The order is Visit, then each statement in list order, then EndVisit.
            // JobDebugPrinter relies on this pairing to keep its indentation balanced.
            visitor.Visit( this );

            if ( 0 < _statementNodes.Count )
            {
                for ( LinkedListNode<IStatement> cursor = _statementNodes.First; cursor != null; cursor = cursor.Next )
                {
                    if ( visitor.AbortVisit )
                    {
                        throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from Procedure.Access() during statement loop" );
                    }

                    // A call statement reaching here walks its target procedure, which walks that
                    // procedure's own statements, so a called procedure is traversed in full at
                    // every call site.
                    cursor.Value.Access( visitor );
                }
            }

            visitor.EndVisit( this );
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Dispose only drops references, and the disposed flag makes repeated calls do
            // nothing.
            Dispose( true );
        }

        #endregion

        #region deeper IDisposable Members

        private bool disposed = false;

        /// <summary>
        /// Dispose method
        /// </summary>
        protected virtual void Dispose( bool disposing )
        {
            // Check to see if Dispose has already been called.
            if ( !this.disposed )
            {
                // Protected implementation of Dispose pattern.
                if ( disposing )
                {
                    // After this, Name and Parameters return null.
                    _statementNodes = null;
                    _name = null;
                    _formalParameterListByPosition = null;
                    _formalParameterListByName = null;
                }

                disposed = true;
            }
        }

        #endregion
    }//end Procedure class definition



    /// <summary>
    /// Generic procedure call statement
    /// </summary>
    public class StatementGenericCall : StatementBase
    {
        /// <summary>
        /// Read together with _argumentsType: actual values checked at construction, expressions
        /// that were not checked, or null when parsing is still needed.
        /// </summary>
        private object[] _arguments;
        private EArgumentType _argumentsType;
        private ICallTarget _callTarget;
        /// <summary>
        /// Post statements attached to the call, stored as given; they may be null.
        /// </summary>
        private LinkedList<IPostStatement> _postStatements;

        public StatementGenericCall( ICallTarget callTarget, object[] arguments, EArgumentType argumentsType, LinkedList<IPostStatement> postStatements )
        {
            if ( null == callTarget )
            {
                // The target is required because ToString, Access and argument checking all read
                // it.
                throw new ArgumentNullException( "callTarget" );
            }

            _arguments = arguments;
            _argumentsType = argumentsType;
            _callTarget = callTarget;
            _postStatements = postStatements;

            // Every call starts with CollectMergedDout as its merge option, and the setter can
            // change it afterwards.
            this.MergeOption = EWritebackMergeOption.CollectMergedDout;

            // Only actual values are checked; expression and parsing-needed argument lists are
            // stored as given.
            if ( EArgumentType.Actual == argumentsType )
            {
                VerifyCallArguments( callTarget, arguments );
                //Smart up on the arguments array, we always expect nulls if the called target doesn't take parameters
                if ( null != arguments )
                {
                    // Verification has already passed here, so a non-null array for a
                    // parameterless target must be empty, and it is turned into null. For example,
                    // a target with no parameters given new object[0] ends with Arguments
                    // returning null.
                    if ( null == callTarget.Parameters
                        || callTarget.Parameters.Length == 0 )
                    {
                        _arguments = null;
                    }
                }
            }
        }

        //Arguments may be expressions that occur when writebacks happen
        public object[] Arguments
        {
            get { return _arguments; }
        }

        public EArgumentType ArgumentsType
        {
            get { return _argumentsType; }
        }

        public ICallTarget CallTarget
        {
            get { return _callTarget; }
        }

        public LinkedList<IPostStatement> PostStatements
        {
            get { return _postStatements; }
        }

        public Intel.DAL.Common.DataTree.TreeNav DoutPreAssignment { get; set; }

        public EWritebackMergeOption MergeOption { get; set; }

        public void UpdateArguments( object[] arguments, EArgumentType argumentsType )
        {
            // Replaces the arguments and their kind without running VerifyCallArguments and
            // without the empty-to-null step done in the constructor.
            _arguments = arguments;
            _argumentsType = argumentsType;
        }

        /// <summary>
        /// Compares the formal parameter list with the arguments list and verifies the data types of the arguments match the data type of the corresponding formal parameter
        /// </summary>
        /// <param name="callTarget">the formal parameter list is based on the call type</param>
        /// <param name="arguments">the arguments list to compare with the formal parameter list to</param>
        private void VerifyCallArguments( ICallTarget callTarget, object[] arguments )
        {
            //The call doesn't take any arguments
            if ( ( null == callTarget.Parameters || callTarget.Parameters.Length == 0 ) )
            {
                //a null or empty arguments array is accepted here, anything else is invalid
                if ( null != arguments && arguments.Length != 0 )
                {
                    // A parameterless target accepts null or an empty array; a single argument for
                    // it fails here.
                    throw new InvalidArgumentException( string.Format( "invalid arguments were provided for a {1} call.  a Null or empty argument array is expected since the \"{0}\" {1} does not take any input arguments", callTarget.Name, callTarget.CallTargetType ) );
                }
                return;
            }
            else if ( null == arguments )
            {
                //The call does take arguments but nothing was passed in
                throw new InvalidArgumentException( "callTarget call arguments were not provided or is null. The callTarget you are calling takes input arguments" );
            }
            else
            {
                // The count must match exactly. A two-parameter target given three arguments fails
                // here before any type is examined.
                if ( callTarget.Parameters.Length != arguments.Length )
                {
                    //Not the same length
                    throw new InvalidArgumentException( string.Format( "Length of callTarget ({0}) call arguments array is invalid.  The arguments array length ({1}) does not match the target callTarget's parameter count ({2})", callTarget.Name, arguments.Length, callTarget.Parameters.Length ) );
                }

                IParameter[] fList = callTarget.Parameters;   // formal parameter list
                // Positions are checked in order, and the first failing position throws, so later
                // positions are not examined.
                for ( int i = 0; i < callTarget.Parameters.Length; ++i )
                {
                    if ( null == fList[i] )
                    {
                        throw new InvalidArgumentException( string.Format( "Null formal parameter encounterd at position {0} of {1}  {2}", i, callTarget.CallTargetType, callTarget.Name ) );
                    }

                    // IsAssignableFrom accepts derived types. A parameter typed Object accepts any
                    // argument. A null argument is accepted wherever the parameter type can hold null.
                    if ( null == arguments[i] )
                    {
                        // A null argument for an Int32 parameter throws, while null for Nullable
                        // of Int32 or for String passes.
                        if ( fList[i].Type.IsValueType && null == Nullable.GetUnderlyingType( fList[i].Type ) )
                        {
                            throw new InvalidArgumentException( string.Format( "Null argument at position {0}: callTarget {1} expects a value of type {2}", i, callTarget.Name, fList[i].Type ) );
                        }
                    }
                    else if ( !fList[i].Type.IsAssignableFrom( arguments[i].GetType() ) )
                    {
                        // A String argument for an Object parameter passes. A boxed Int32 for an
                        // Int64 parameter fails, because boxing keeps the Int32 type and Int64 is
                        // not assignable from Int32.
                        throw new InvalidArgumentException( string.Format( "Type Mismatch at position {0}: callTarget {1} expects {2} but was passed a value of type {3}",
                            i, callTarget.Name, fList[i].Type, arguments[i].GetType() ) );
                    }
                }
            }
        }


        /// <summary>
        /// Accessor for Visitor Pattern
        /// </summary>
        public override void Access( IJobVisitor visitor )
        {
            if ( visitor.AbortVisit )
            {
                throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from StatementGenericCall.Access()" );
            }

            visitor.Visit( this );
            // The target is walked right after the call is visited, so visitors see the called
            // procedure directly after the call line.
            _callTarget.Access( visitor );
        }

        /// <summary>
        /// Override ToString method
        /// </summary>
        public override string ToString()
        {
            // Prints the target kind, the name and the argument list, using "(null name)" when the
            // target's name is null.
            return string.Format( "{0} {1}({2})", _callTarget.CallTargetType, _callTarget.Name != null ? _callTarget.Name : "(null name)", CollectionUtils.ObjectArrayToString( _arguments ) );
        }
    }//end StatementGenericCall class definition




    /// <summary>
    /// Statement specialized for calling a library procedure that is not part of 
    /// the formal Job definition.
    /// 
    /// Since the library procedure is not part of the formal Job definition, we need 
    /// to create a derivation of the GenericCall that will be lazy about
    /// verifying the parameter arguements passed to the library callTarget via the 
    /// ILSI statement a.k.a. "callTarget arguments" (e.g. argument.Count,expected Type)
    /// 
    /// This class also marshals the procon statement to the library without any manipulation.
    /// 
    /// </summary>
    public class StatementLibraryProcedureCall : StatementGenericCall
    {
        /// <summary>
        /// Only on for the engine.  Engine will parse, slap down the symbols aand fill out the library args.
        /// This is in effect lets the engine know that the procs are all part of a library.
        /// </summary>
        public Dictionary<string, string> ParsedIJLExprArguments
        {
            // Only the dictionary-taking constructor sets this; the other one leaves it null.
            get;
            private set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public StatementLibraryProcedureCall( string libraryName, string procedureName, object[] arguments, EArgumentType argumentsType, LinkedList<IPostStatement> postStatements )
            : base( new LibraryProcedureCallTarget( libraryName, procedureName ), arguments, argumentsType, postStatements )
        {
        }

        /// <summary>
        /// Passes a null argument list marked ParsingNeeded, so the base constructor skips argument
        /// verification, and keeps the parsed arguments in ParsedIJLExprArguments instead.
        /// </summary>
        public StatementLibraryProcedureCall( string libraryName, string procedureName, Dictionary<string, string> parsedIJLExprArguments, LinkedList<IPostStatement> postStatements )
            : base( new LibraryProcedureCallTarget( libraryName, procedureName ), null, EArgumentType.ParsingNeeded, postStatements )
        {
            this.ParsedIJLExprArguments = parsedIJLExprArguments;
        }
    }//end StatementLibraryProcedureCall class definition



    /// <summary>
    /// Proxy procedure call target used by the StatementLibraryProcedureCall statement.
    /// Extends ICallTarget but for a callTarget that's not explicitly part of the 
    /// job definition.
    /// </summary>
    public class LibraryProcedureCallTarget : ICallTarget, IVisitableJobElement
    {
        /// <summary>
        /// Display name, fixed at construction.
        /// </summary>
        private readonly string _name;

        public LibraryProcedureCallTarget( string libraryName, string procedureName )
        {
            // A library "Lib" with procedure "Add" gives "Lib.Add"; a null or empty library name
            // gives just "Add".
            if ( string.IsNullOrEmpty( libraryName ) )
            {
                _name = procedureName;
            }
            else
            {
                _name = string.Format( "{0}.{1}", libraryName, procedureName );
            }
        }

        /*
         * We want to construct a partial job object so that the engines can do all of the
         * hard work to expose the library proc as a true job.
         */
        public Procedure TargetProcedure
        {
            get;
            set;
        }

        public ECallType CallTargetType { get { return ECallType.ProcedureLibrary; } }

        public string Name { get { return _name; } }

        /// <summary>
        /// Parameters, GetParameter, ContainsParameter and Access all forward to TargetProcedure,
        /// so it must be assigned before any of them is used.
        /// </summary>
        public IParameter[] Parameters { get { return TargetProcedure.Parameters; } }

        public IParameter GetParameter( string name )
        {
            return TargetProcedure.GetParameter( name );
        }

        public bool ContainsParameter( string name )
        {
            return TargetProcedure.ContainsParameter( name );
        }

        public void Access( IJobVisitor visitor )
        {
            // This Access does not check AbortVisit itself; the checks happen inside the target
            // procedure's Access.
            TargetProcedure.Access( visitor );
        }
    }//end LibraryProcedureCallTarget class definition



    /// <summary>
    /// Marks a return from the enclosing procedure. Its constructor is internal, so code outside
    /// this assembly gets one through Procedure.AddProcedureReturn.
    /// </summary>
    public class StatementProcedureReturn : StatementBase
    {
        internal StatementProcedureReturn() { }

        public override string ToString()
        {
            return "return statement";
        }

        #region IVisitableJobElement Members

        public override void Access( IJobVisitor visitor )
        {
            if ( visitor.AbortVisit )
            {
                throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from StatementProcedureReturn.Access()" );
            }

            visitor.Visit( this );
        }

        #endregion
    }//end class StatementProcedureReturn definition



    /// <summary>
    /// Base Statement Class
    /// </summary>
    [global::System.Serializable]
    public abstract class StatementBase : MarshalByRefObject, IStatement, IVisitableJobElement
    {
        /// <summary>
        /// Each concrete statement implements Access by checking the visitor's AbortVisit and then
        /// calling the Visit overload for its own type.
        /// </summary>
        public abstract void Access( IJobVisitor visitor );
    }//end class StatementBase definition



    /// <summary>
    /// Assign value to an expression statement
    /// </summary>
    public class StatementSet : StatementBase
    {
        /// <summary>
        /// Target of the assignment; ToString labels it lhExpr.
        /// </summary>
        public IExpression Var { get; private set; }

        public IExpression Expr { get; private set; }

        public StatementSet( IExpression var, IExpression expr )
        {
            this.Var = var;
            this.Expr = expr;
        }

        public override string ToString()
        {
            return string.Format( "Set: lhExpr=\"{0}\" Expr=\"{1}\"", this.Var, this.Expr );
        }

        #region IVisitableJobElement Members

        public override void Access( IJobVisitor visitor )
        {
            if ( visitor.AbortVisit )
            {
                throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from StatementSet.Access()" );
            }

            visitor.Visit( this );
        }

        #endregion
    }//end StatementSet class definition



    /// <summary>
    /// Post statement variant of StatementSet
    /// </summary>
    public class StatementPostSet : StatementSet, IPostStatement
    {
        public StatementPostSet( IExpression var, IExpression expr )
            : base( var, expr )
        {
        }

        public override string ToString()
        {
            // Only the label differs from StatementSet; the visitor still reaches the
            // post-specific Visit overload through Access.
            return string.Format( "PostSet: Var=\"{0}\" Expr=\"{1}\"", this.Var, this.Expr );
        }

        #region IVisitableJobElement Members

        public override void Access( IJobVisitor visitor )
        {
            if ( visitor.AbortVisit )
            {
                throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from StatementPostSet.Access()" );
            }

            visitor.Visit( this );
        }

        #endregion

        #region IPostStatement Members

        public IPostStatement Reduce( ISymbolTable symbolTable )
        {
            // Builds a new PostSet in which the target goes through ReduceVariableName and the
            // value through Reduce, so the left side is reduced as a name rather than as a value.
            // This instance is left unchanged.
            return new StatementPostSet( Var.ReduceVariableName( symbolTable ), Expr.Reduce( symbolTable ) );
        }

        #endregion
    }//end StatementPostSet class definition



    /// <summary>
    /// Assert statement
    /// </summary>
    public class StatementAssert : StatementBase
    {
        public IExpression Expr { get; private set; }

        public StatementAssert( IExpression expr )
        {
            this.Expr = expr;
        }

        public override string ToString()
        {
            return string.Format( "Assert: Expr=\"{0}\"", this.Expr );
        }

        #region IVisitableJobElement Members

        public override void Access( IJobVisitor visitor )
        {
            if ( visitor.AbortVisit )
            {
                throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from StatementAssert.Access()" );
            }

            visitor.Visit( this );
        }

        #endregion
    }//end StatementAssert class definition



    /// <summary>
    /// Post statment variant of StatementAssert
    /// </summary>
    public class StatementPostAssert : StatementAssert, IPostStatement
    {
        public StatementPostAssert( IExpression expr )
            : base( expr )
        {
        }

        public override string ToString()
        {
            return string.Format( "PostAssert: Expr=\"{0}\"", this.Expr );
        }

        #region IVisitableJobElement Members

        public override void Access( IJobVisitor visitor )
        {
            if ( visitor.AbortVisit )
            {
                throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from StatementPostAssert.Access()" );
            }

            visitor.Visit( this );
        }

        #endregion

        #region IPostStatement Members

        public IPostStatement Reduce( ISymbolTable symbolTable )
        {
            // Returns a new PostAssert over the reduced expression; the original keeps its
            // unreduced one.
            return new StatementPostAssert( Expr.Reduce( symbolTable ) );
        }

        #endregion
    }



    /// <summary>
    /// Holds a variable name, an index expression and a body. Access visits only the loop itself,
    /// not StatementBody.
    /// </summary>
    public class StatementLoop : StatementBase
    {
        public string Var { get; private set; }

        public IExpression Indices { get; private set; }

        public LinkedList<IStatement> StatementBody { get; private set; }

        public StatementLoop( string var, IExpression indices, LinkedList<IStatement> statementBody )
        {
            this.Var = var;
            this.Indices = indices;
            this.StatementBody = statementBody;
        }

        public override string ToString()
        {
            return string.Format( "Loop: Var=\"{0}\" Indices=\"{1}\"", Var, Indices );
        }

        #region IVisitableJobElement Members

        public override void Access( IJobVisitor visitor )
        {
            if ( visitor.AbortVisit )
            {
                throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from StatementLoop.Access()" );
            }

            visitor.Visit( this );
        }

        #endregion
    }


    public class StatementPostLoop : StatementLoop, IPostStatement
    {
        /// <summary>
        /// This StatementBody hides the base property and holds post statements. The base receives
        /// null, so reading StatementBody through a StatementLoop reference to a post loop gives
        /// null.
        /// </summary>
        public new LinkedList<IPostStatement> StatementBody { get; private set; }

        public StatementPostLoop( string var, IExpression indices, LinkedList<IPostStatement> statementBody )
            : base( var, indices, null )
        {
            this.StatementBody = statementBody;
        }

        public override string ToString()
        {
            return string.Format( "PostLoop: Var=\"{0}\" Indices=\"{1}\"", Var, Indices );
        }

        #region IVisitableJobElement Members

        public override void Access( IJobVisitor visitor )
        {
            if ( visitor.AbortVisit )
            {
                throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from StatementPostLoop.Access()" );
            }

            visitor.Visit( this );
        }

        #endregion

        #region IPostStatement Members

        public IPostStatement Reduce( ISymbolTable symbolTable )
        {
            // Reduces the index expression and each body statement in order, keeps Var as the same
            // string, and returns a new loop.
            IExpression newIndicesExpression = Indices.Reduce( symbolTable );
            LinkedList<IPostStatement> newStatementBody = new LinkedList<IPostStatement>();

            foreach ( IPostStatement statement in StatementBody )
            {
                newStatementBody.AddLast( statement.Reduce( symbolTable ) );
            }

            return new StatementPostLoop( Var, newIndicesExpression, newStatementBody );
        }

        #endregion
    }


    /// <summary>
    /// Holds a condition made of LExpr, Conditional and RExpr together with a body. Access visits
    /// only the statement, not the body.
    /// </summary>
    public class StatementIf : StatementBase
    {
        public IExpression LExpr { get; private set; }

        public EConditionalTestType Conditional { get; private set; }

        public IExpression RExpr { get; private set; }

        public LinkedList<IStatement> StatementBody { get; private set; }

        public StatementIf( IExpression lhExpr, EConditionalTestType conditional, IExpression rhExpr, LinkedList<IStatement> statementBody )
        {
            this.Conditional = conditional;
            this.LExpr = lhExpr;
            this.RExpr = rhExpr;
            this.StatementBody = statementBody;
        }

        public override string ToString()
        {
            return string.Format( "If ( \"{0}\" {1} \"{2}\" )", LExpr, Conditional, RExpr );
        }

        #region IVisitableJobElement Members

        public override void Access( IJobVisitor visitor )
        {
            if ( visitor.AbortVisit )
            {
                throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from StatementIf.Access()" );
            }

            visitor.Visit( this );
        }

        #endregion
    }



    public class StatementPostIf : StatementIf, IPostStatement
    {
        /// <summary>
        /// This StatementBody hides the base property, and the base receives null, so reading it
        /// through a StatementIf reference gives null.
        /// </summary>
        public new LinkedList<IPostStatement> StatementBody { get; private set; }

        public StatementPostIf( IExpression lhExpr, EConditionalTestType conditional, IExpression rhExpr, LinkedList<IPostStatement> statementBody )
            : base( lhExpr, conditional, rhExpr, null )
        {
            this.StatementBody = statementBody;
        }

        public override string ToString()
        {
            return string.Format( "PostIf ( \"{0}\" {1} \"{2}\" )", LExpr, Conditional, RExpr );
        }

        #region IVisitableJobElement Members

        public override void Access( IJobVisitor visitor )
        {
            if ( visitor.AbortVisit )
            {
                throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from StatementPostIf.Access()" );
            }

            visitor.Visit( this );
        }

        #endregion

        #region IPostStatement Members


        public IPostStatement Reduce( ISymbolTable symbolTable )
        {
            // Body statements are reduced first, then both sides of the condition; the comparison
            // kind is carried over unchanged.
            LinkedList<IPostStatement> newStatementBody = new LinkedList<IPostStatement>();

            foreach ( IPostStatement statement in StatementBody )
            {
                newStatementBody.AddLast( statement.Reduce( symbolTable ) );
            }

            return new StatementPostIf( LExpr.Reduce( symbolTable ), this.Conditional, RExpr.Reduce( symbolTable ), newStatementBody );
        }

        #endregion
    }


    /// <summary>
    /// Holds a variable expression and a post expression that are only stored and printed here; the
    /// executing code decides their meaning.
    /// </summary>
    public class StatementWaitWriteback : StatementBase
    {
        public IExpression Var { get; private set; }

        public IExpression PostVar { get; private set; }

        public StatementWaitWriteback( IExpression var, IExpression postVar )
        {
            this.Var = var;
            this.PostVar = postVar;
        }

        public override string ToString()
        {
            return string.Format( "WaitWriteback: Var=\"{0}\" PostVar=\"{1}\"", this.Var, this.PostVar );
        }

        #region IVisitableJobElement Members

        public override void Access( IJobVisitor visitor )
        {
            if ( visitor.AbortVisit )
            {
                throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from StatementWaitWriteback.Access()" );
            }

            visitor.Visit( this );
        }

        #endregion
    }



    /// <summary>
    /// Has the same shape as StatementIf: a condition made of LExpr, Conditional and RExpr plus a
    /// body that Access does not walk.
    /// </summary>
    public class StatementWhile : StatementBase
    {
        public IExpression LExpr { get; private set; }

        public EConditionalTestType Conditional { get; private set; }

        public IExpression RExpr { get; private set; }

        public LinkedList<IStatement> StatementBody { get; private set; }

        public StatementWhile( IExpression lhExpr, EConditionalTestType conditional, IExpression rhExpr, LinkedList<IStatement> statementBody )
        {
            this.Conditional = conditional;
            this.LExpr = lhExpr;
            this.RExpr = rhExpr;
            this.StatementBody = statementBody;
        }

        public override string ToString()
        {
            return string.Format( "While ( \"{0}\" {1} \"{2}\" )", LExpr, Conditional, RExpr );
        }

        #region IVisitableJobElement Members

        public override void Access( IJobVisitor visitor )
        {
            if ( visitor.AbortVisit )
            {
                throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from StatementIf.Access()" );
            }

            visitor.Visit( this );
        }

        #endregion
    }



    public class StatementPostWhile : StatementWhile, IPostStatement
    {
        /// <summary>
        /// This StatementBody hides the base property, and the base receives null, so reading it
        /// through a StatementWhile reference gives null.
        /// </summary>
        public new LinkedList<IPostStatement> StatementBody { get; private set; }

        public StatementPostWhile( IExpression lhExpr, EConditionalTestType conditional, IExpression rhExpr, LinkedList<IPostStatement> statementBody )
            : base( lhExpr, conditional, rhExpr, null )
        {
            this.StatementBody = statementBody;
        }

        public override string ToString()
        {
            return string.Format( "PostWhile ( \"{0}\" {1} \"{2}\" )", LExpr, Conditional, RExpr );
        }

        #region IVisitableJobElement Members

        public override void Access( IJobVisitor visitor )
        {
            if ( visitor.AbortVisit )
            {
                throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from StatementPostWhile.Access()" );
            }

            visitor.Visit( this );
        }

        #endregion

        #region IPostStatement Members

        public IPostStatement Reduce( ISymbolTable symbolTable )
        {
            // Reduces the body in order, then both condition sides, and builds a new PostWhile
            // with the same comparison kind.
            LinkedList<IPostStatement> newStatementBody = new LinkedList<IPostStatement>();

            foreach ( IPostStatement statement in StatementBody )
            {
                newStatementBody.AddLast( statement.Reduce( symbolTable ) );
            }

            return new StatementPostWhile( LExpr.Reduce( symbolTable ), this.Conditional, RExpr.Reduce( symbolTable ), newStatementBody );
        }

        #endregion
    }



    /// <summary>
    /// Holds only a body. Access visits the statement without walking the body, and ToString
    /// returns the fixed text "LoopDevices".
    /// </summary>
    public class StatementLoopDevices : StatementBase
    {
        public LinkedList<IStatement> StatementBody { get; private set; }

        public StatementLoopDevices( LinkedList<IStatement> statementBody )
        {
            this.StatementBody = statementBody;
        }

        public override string ToString()
        {
            return "LoopDevices";
        }

        #region IVisitableJobElement Members

        public override void Access( IJobVisitor visitor )
        {
            if ( visitor.AbortVisit )
            {
                throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from StatementIf.Access()" );
            }

            visitor.Visit( this );
        }

        #endregion
    }



    /// <summary>
    /// Post statement that writes an expression to a named stream
    /// </summary>
    public class StatementPostStreamWrite : StatementBase, IPostStatement
    {
        /// <summary>
        /// Derives from StatementBase directly rather than from a plain statement, so it has no
        /// non-post counterpart in this file.
        /// </summary>
        public IExpression NameExpr { get; private set; }

        public IExpression Expr { get; private set; }

        public StatementPostStreamWrite( IExpression nameExpr, IExpression expr )
        {
            this.NameExpr = nameExpr;
            this.Expr = expr;
        }

        public override string ToString()
        {
            return string.Format( "PostStreamWrite: name=\"{0}\" Expr=\"{1}\"", NameExpr, Expr );
        }

        #region IVisitableJobElement Members

        public override void Access( IJobVisitor visitor )
        {
            if ( visitor.AbortVisit )
            {
                throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from PostStreamWrite.Access()" );
            }

            visitor.Visit( this );
        }

        #endregion

        #region IPostStatement Members

        public IPostStatement Reduce( ISymbolTable symbolTable )
        {
            // Both the stream name and the written value are reduced, so a name given as an
            // expression is resolved along with the value.
            return new StatementPostStreamWrite( NameExpr.Reduce( symbolTable ), Expr.Reduce( symbolTable ) );
        }

        #endregion
    }//end StatementPostStreamWrite class definition



    /// <summary>
    /// Log Statement statement
    /// </summary>
    public class StatementLog : StatementBase
    {
        /// <summary>
        /// Expression to be logged; this class only stores it and hands it to the visitor.
        /// </summary>
        public IExpression Expr { get; private set; }

        public StatementLog( IExpression expr )
        {
            this.Expr = expr;
        }

        public override string ToString()
        {
            return string.Format( "Log: Expr=\"{0}\"", Expr );
        }

        #region IVisitableJobElement Members

        public override void Access( IJobVisitor visitor )
        {
            if ( visitor.AbortVisit )
            {
                throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from StatementLog.Access()" );
            }

            visitor.Visit( this );
        }

        #endregion
    }//end StatementLog class definition



    /// <summary>
    /// Post statment variant of StatementLog
    /// </summary>
    public class StatementPostLog : StatementLog, IPostStatement
    {
        public StatementPostLog( IExpression expr )
            : base( expr )
        {
        }

        public override string ToString()
        {
            return string.Format( "PostLog: Expr=\"{0}\"", Expr );
        }

        #region IVisitableJobElement Members

        public override void Access( IJobVisitor visitor )
        {
            if ( visitor.AbortVisit )
            {
                throw new BuilderOperationAbortedException( "AbortVisit detected, aborting from StatementPostLog.Access()" );
            }

            visitor.Visit( this );
        }

        #endregion

        #region IPostStatement Members

        public IPostStatement Reduce( ISymbolTable symbolTable )
        {
            // Returns a new PostLog over the reduced expression; the original keeps its unreduced
            // one.
            return new StatementPostLog( Expr.Reduce( symbolTable ) );
        }

        #endregion
    }//end StatementPostLog class definition
}
