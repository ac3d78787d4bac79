/*
 * Defines the syntax-tree node classes built on BASENODE, each holding child nodes and token
 * indexes for one kind of declaration, type, statement, expression or query clause. Sibling nodes,
 * marked "chain" in the field comments, are linked through NextNode. Several boolean properties
 * keep no field of their own and read modifier-named bits of NODEFLAGS. CChainIterator walks a
 * statement chain or a member chain, and NodeUtil counts the nodes in right-nested binary-operator
 * lists or in NextNode chains.
 */
using System;
using System.Linq;
using System.IO;

namespace Pelnorex {
    /// <summary>
    /// A namespace declaration, holding its name expression, its using directives, its global
    /// attributes and the chain of member types and nested namespaces, plus the token indexes of
    /// its braces and the FileInfo of the source it came from.
    /// </summary>
    internal class NAMESPACENODE : BASENODE {
        internal BASENODE NameNode; // Expression
        internal BASENODE UsingNode; // USINGNODE - chain
        internal BASENODE GlobalAttributeNode; // EXPRATTRDECLNODE - chain
        internal BASENODE ElementsNode; // member types and nested namespaces - chain
        internal int OpenCurlyIndex;
        internal int CloseCurlyIndex;
        internal string Key;
        internal FileInfo SourceFileInfo;
    }

    internal class USINGNODE : BASENODE {
        internal BASENODE NameNode; // Expression
        internal NAMENODE AliasNode;
    }

    internal class NAMENODE : BASENODE {
        internal string Name;
        internal GENERICNAMENODE PossibleGenericName;
        /// <summary>
        /// Missing-ness is not a field of its own: it reads the MOD_ABSTRACT bit of Flags, so code
        /// that marks a name as missing must set that bit, and any other setting of MOD_ABSTRACT on
        /// a NAMENODE also makes this return true.
        /// </summary>
        internal bool IsMissing { get { return (this.Flags & NODEFLAGS.MOD_ABSTRACT) != 0; } }
    }

    internal class GENERICNAMENODE : NAMENODE {
        internal BASENODE ParametersNode; // TYPEBASENODE - chain
        /// <summary>
        /// -1 is the starting value for both angle-bracket indexes, before a token index is stored.
        /// </summary>
        internal int OpenAngleIndex = -1;
        internal int CloseAngleIndex = -1;
    }

    internal class OPENNAMENODE : NAMENODE {
        internal int CountOfBlankParameters;
        internal int OpenAngleIndex = -1;
        internal int CloseAngleIndex = -1;
    }

    /// <summary>
    /// Shared shape of classes, enums, structs and interfaces. MembersNode heads a chain of
    /// MEMBERNODEs that can be walked with NextMemberNode or CChainIterator, and the -1
    /// initializers are the starting values of the token indexes.
    /// </summary>
    internal class AGGREGATENODE : BASENODE {
        internal BASENODE AttributesNode; // ATTRDECLNODE - chain
        internal NAMENODE NameNode; // Name (access & override modifier)
        internal BASENODE BasesNode; // TYPEBASENODE - chain
        internal BASENODE TypeParametersNode;
        internal BASENODE ConstraintsNode; // CONSTRAINTNODE - chain
        internal MEMBERNODE MembersNode; // chain
        internal int StartTokenIndex = -1;
        internal int OpenCurlyIndex = -1;
        internal int CloseCurlyIndex = -1;
        internal string Key;
    }

    /// <summary>
    /// CLASSNODE, ENUMNODE, STRUCTNODE and INTERFACENODE add no fields, so the runtime type is the
    /// only thing that tells them apart.
    /// </summary>
    internal class CLASSNODE : AGGREGATENODE {
    }

    internal class ENUMNODE : AGGREGATENODE {
    }

    internal class STRUCTNODE : AGGREGATENODE {
    }

    internal class INTERFACENODE : AGGREGATENODE {
    }

    /// <summary>
    /// One constraint clause, pairing the constrained type-parameter name with its chain of bound
    /// types and the index of its last token.
    /// </summary>
    internal class CONSTRAINTNODE : BASENODE {
        internal NAMENODE NameNode;
        internal BASENODE BoundsNode; // TYPEBASENODE - chain
        internal int EndTokenIndex;
    }

    internal class DELEGATENODE : BASENODE {
        internal BASENODE AttributesNode; // ATTRDECLNODE - chain
        internal TYPEBASENODE ReturnTypeNode; // TypeName Node
        internal NAMENODE NameNode; // Name (access & override modifier)
        internal int OpenParenIndex;
        internal BASENODE ParametersNode; // PARAMETERNODE - chain
        internal int CloseParenIndex;
        internal BASENODE TypeParametersNode;
        internal BASENODE ConstraintsNode; // CONSTRAINTNODE - chain
        internal int StartTokenIndex;
        internal int SemiColonIndex;
        internal string Key = "";
    }

    internal class MEMBERNODE : BASENODE {
        internal MEMBERNODE NextMemberNode {
            // The as-cast yields null when the next node exists but is not a MEMBERNODE, so a
            // chain walked through this property ends at the first non-member node. The setter
            // writes NextNode directly.
            get { return this.NextNode == null ? null : this.NextNode as MEMBERNODE; }
            set { this.NextNode = value; }
        }
        internal BASENODE AttributesNode; // ATTRDECLNODE - chain
        internal int StartTokenIndex;
        internal int CloseIndex;
    }

    internal class ENUMMBRNODE : MEMBERNODE {
        internal NAMENODE NameNode;
        internal BASENODE ValueNode; // EXPRESSION NODE
    }

    internal class FIELDNODE : MEMBERNODE {
        internal TYPEBASENODE TypeNode;
        internal BASENODE DeclarationsNode; // VARDECLNODE - chain
    }

    /// <summary>
    /// Shared base of methods, operators and constructors, holding the return type, the parameter
    /// chain, the body block, the paren indexes and the open-curly index, all starting at -1.
    /// </summary>
    internal class METHODBASENODE : MEMBERNODE {
        internal TYPEBASENODE ReturnTypeNode;
        // TypeName Node.
        internal BASENODE ParametersNode; // PARAMETERNODE - chain
        internal BLOCKNODE BodyNode;
        //Interior CONTROLNODE for body (handle parser Incomplete)
        internal CInteriorNode InteriorNode;
        internal int OpenParenIndex = -1;
        internal int CloseParenIndex = -1;
        internal int OpenIndex = -1; // position of OpenCurly
    }

    internal class METHODNODE : METHODBASENODE {
        internal BASENODE NameNode; // Name (access & override modifier)
        internal BASENODE ConstraintsNode; // CONSTRAINTNODE - chain
        internal bool IsExtensionMethod;
    }

    internal class OPERATORMETHODNODE : METHODBASENODE {
        internal OPERATOR Operator;
        internal TOKENID TokenId;
    }

    internal class CTORMETHODNODE : METHODBASENODE {
        internal CALLNODE ThisOrBaseCallNode;
    }

    /// <summary>
    /// A property or indexer: ParametersNode and the bracket indexes, which start at -1, hold the
    /// indexer parameters. The get and set accessors are kept in two separate fields rather than in
    /// a chain.
    /// </summary>
    internal class PROPERTYNODE : MEMBERNODE {
        internal BASENODE NameNode;
        internal TYPEBASENODE TypeNode;
        internal int OpenSquare = -1;
        internal int CloseSquare = -1;
        internal BASENODE ParametersNode; // PARAMETERNODE - chain
        internal int OpenCurlyIndex;
        internal ACCESSORNODE GetNode;
        internal ACCESSORNODE SetNode;
    }

    internal class ACCESSORNODE : BASENODE {
        // Chain - ATTRDECLNODE if there are attributes on the accessor
        internal BASENODE AttributesNode;
        internal int OpenCurlyIndex;
        internal int CloseCurlyIndex;
        // null if no body
        internal BLOCKNODE BodyNode;
        internal CInteriorNode InteriorNode;
        internal bool IsAutoImplemented;
    }

    internal class PARAMETERNODE : BASENODE {
        internal BASENODE AttributesNode; // ATTRDECLNODE - chain
        internal TYPEBASENODE TypeNode;
        internal NAMENODE NameNode; // NameNode (with modifier for parameter)
    }

    internal class NESTEDTYPENODE : MEMBERNODE {
        internal BASENODE TypeNode;	// may be a class, enum, namespace, delegate or struct.
    }

    internal class PARTIALMEMBERNODE : MEMBERNODE {
        internal BASENODE Node;	// could be delegate, struct, class, namespace, enum, interface.
    }

    internal class TYPEBASENODE : BASENODE {
    }

    internal class PREDEFINEDTYPENODE : TYPEBASENODE {
        /// <summary>
        /// Starts as PREDEFTYPE.UNDEFINED until a predefined type is assigned.
        /// </summary>
        internal PREDEFTYPE Type = PREDEFTYPE.UNDEFINED;
    }

    internal class NAMEDTYPENODE : TYPEBASENODE {
        internal BASENODE NameNode; // Expression
    }

    internal class ARRAYTYPENODE : TYPEBASENODE {
        internal TYPEBASENODE ElementTypeNode;
        /// <summary>
        /// -1 is the starting value, before a dimension count is stored.
        /// </summary>
        internal int Dimensions = -1;
    }

    internal class POINTERTYPENODE : TYPEBASENODE {
        internal TYPEBASENODE ElementTypeNode;
    }

    internal class IMPLICITTYPENODE : TYPEBASENODE {
        //Type node for the "var" keyword such as
        //   var e = 12;
        //   var r = new Random();
    }

    internal class NULLABLETYPENODE : TYPEBASENODE {
        internal TYPEBASENODE ElementTypeNode;
    }

    internal class STATEMENTNODE : BASENODE {
        internal STATEMENTNODE NextStatementNode {
            // Like NextMemberNode, the as-cast gives null when the next node is not a
            // STATEMENTNODE, so a walk through this property stops there.
            get { return this.NextNode as STATEMENTNODE; }
            set { this.NextNode = value; }
        }
        internal NODEFLAGS NewFlags; // for vardecl, exprstmt, decl
        /// <summary>
        /// These two flags read NewFlags, not Flags, using the MOD_PRIVATE bit for an object
        /// initializer and the MOD_PROTECTED bit for a collection initializer, the same bit layout
        /// VARDECLNODE and NEWNODE use.
        /// </summary>
        internal bool HasObjectInitializer { get { return (NewFlags & NODEFLAGS.MOD_PRIVATE) != 0; } }
        internal bool HasCollectionInitializer { get { return (NewFlags & NODEFLAGS.MOD_PROTECTED) != 0; } }
    }

    internal class BLOCKNODE : STATEMENTNODE {
        internal STATEMENTNODE StatementsNode; // chain
        internal int CloseCurlyIndex = -1;
    }

    internal class EXPRSTMTNODE : STATEMENTNODE {
        internal BASENODE ArgumentsNode; // Argument Node chain
    }

    internal class LABELSTMTNODE : STATEMENTNODE {
        internal BASENODE LabelNode;
        internal STATEMENTNODE StatementNode;
    }

    internal class LOOPSTMTNODE : STATEMENTNODE {
        internal BASENODE ExpressionNode;
        internal STATEMENTNODE StatementNode;
    }

    /// <summary>
    /// The three header parts are separate subtrees, and StatementNode holds the loop body.
    /// </summary>
    internal class FORSTMTNODE : STATEMENTNODE {
        internal BASENODE InitialNode;
        internal BASENODE ExpressionNode;
        internal BASENODE IncrementNode;
        internal int InKeyword;
        internal int CloseParenIndex = -1;
        internal STATEMENTNODE StatementNode;
    };

    internal class IFSTMTNODE : STATEMENTNODE {
        internal BASENODE ConditionNode;
        internal STATEMENTNODE StatementNode;
        internal STATEMENTNODE ElseNode; // may be null
    }

    internal class DECLSTMTNODE : STATEMENTNODE { // also used in foreach
        internal TYPEBASENODE TypeNode;	// locals are linked via VARDECLNODE chain
        internal BASENODE VariablesNode; // VARDECLNODE - chain
    }

    internal class SWITCHSTMTNODE : STATEMENTNODE {
        internal BASENODE ExpressionNode;
        internal BASENODE CasesNode; // chain
        internal int OpenCurlyIndex = -1;
        internal int CloseCurlyIndex = -1;
    }

    /// <summary>
    /// One switch section: LabelsNode is the argument chain of case labels and StatementsNode the
    /// statements that follow them.
    /// </summary>
    internal class CASENODE : BASENODE {
        internal BASENODE LabelsNode; // Argument Node chain
        internal STATEMENTNODE StatementsNode; // statement node chain
    }

    internal class TRYSTMTNODE : STATEMENTNODE {
        internal BLOCKNODE BlockNode;
        internal BASENODE CatchNode; // chain
    }

    internal class CATCHNODE : BASENODE {
        internal BASENODE TypeNode;
        internal NAMENODE NameNode;
        internal BLOCKNODE BlockNode;
    }

    internal class UNOPNODE : BASENODE {
        internal BASENODE Operand;
    }

    internal class BINOPNODE : BASENODE {
        internal BASENODE Operand1;
        internal BASENODE Operand2;
    }

    /// <summary>
    /// A call reuses the two operand slots of BINOPNODE and only adds the index of its closing
    /// paren.
    /// </summary>
    internal class CALLNODE : BINOPNODE {
        internal int CloseParenIndex;
    }

    internal class CONSTVALNODE : BASENODE {
        /// <summary>
        /// Value starts as a fresh CONSTVAL, so it is not null unless it is replaced.
        /// </summary>
        internal CONSTVAL Value = new CONSTVAL();
    }

    internal class VARDECLNODE : BASENODE {
        internal NAMENODE NameNode;
        internal BASENODE ArgumentsNode; // Argument Node chain
        internal BASENODE DeclarationsNode; // backptr to TypeNode carrier
        internal NODEFLAGS NewFlags;
        internal bool HasObjectInitializer { get { return (NewFlags & NODEFLAGS.MOD_PRIVATE) != 0; } }
        internal bool HasCollectionInitializer { get { return (NewFlags & NODEFLAGS.MOD_PROTECTED) != 0; } }
        /// <summary>
        /// The parent of a declarator is the node that carries its type, reached through the
        /// DeclarationsNode back pointer instead of the base lookup, so code climbing from a
        /// VARDECLNODE lands on its declaration.
        /// </summary>
        internal override BASENODE GetParent() { return DeclarationsNode; }
    }

    internal class NEWNODE : BASENODE {
        internal TYPEBASENODE TypeNode;
        internal BASENODE ArgumentsNode; // Argument Node chain, null on no parameterless
        internal BASENODE InitialNode;
        internal int OpenParenIndex; // -1 if no ()
        internal int CloseParenIndex;
        /// <summary>
        /// All five properties test bits of Flags: MOD_OVERRIDE for a var declaration statement,
        /// MOD_PRIVATE and MOD_PROTECTED for object and collection initializers, MOD_INTERNAL for
        /// anonymous object creation and MOD_PUBLIC for an implicitly typed array. The bits are
        /// independent, and nothing here stops several of them being set at once.
        /// </summary>
        internal bool InVarDeclStatement { get { return (this.Flags & NODEFLAGS.MOD_OVERRIDE) != 0; } }
        internal bool HasObjectInitializer { get { return (this.Flags & NODEFLAGS.MOD_PRIVATE) != 0; } }
        internal bool HasCollectionInitializer { get { return (this.Flags & NODEFLAGS.MOD_PROTECTED) != 0; } }
        internal bool IsAnonymousObjectCreation { get { return (this.Flags & NODEFLAGS.MOD_INTERNAL) != 0; } }
        internal bool IsImplicitlyTypedArray { get { return (this.Flags & NODEFLAGS.MOD_PUBLIC) != 0; } }
    };

    internal class ATTRNODE : BASENODE {
        internal BASENODE NameNode;
        // Name Nodes chained by DOT nodes.
        internal BASENODE ArgumentsNode;
        // Argument Node chain, it is posible to call an attribute with
        //      no parameters with "()" .  Use OpenParen == -1 to indicate no parenthesys
        internal bool Emitted, Verbatim; // Verbatim: the name ends in an @identifier, so no Attribute suffix is tried
        /// <summary>
        /// OpenParenIndex stays -1 when the attribute is written without parentheses, as the
        /// comment above notes.
        /// </summary>
        internal int OpenParenIndex = -1;
        internal int CloseParenIndex = -1;
    }

    /// <summary>
    /// An attribute section in square brackets: the optional target, the index of the closing
    /// bracket and the chain of ATTRNODEs inside it.
    /// </summary>
    internal class ATTRDECLNODE : BASENODE {
        internal NAMENODE NameNode;
        // optional
        internal ATTRTARGET Target;
        internal int CloseSquareIndex;
        //  ATTRNODE- chain
        internal BASENODE AttributesNode;
    }

    internal class ANONBLOCKNODE : BASENODE {
        internal BASENODE ArgumentsNode; // PARAMETERNODE - chain
        internal BLOCKNODE BodyNode;
        internal int CloseParenIndex;
    }

    internal class LAMBDAEXPRNODE : ANONBLOCKNODE {
        //  x => x.Balance > 1000
        internal BASENODE ExpressionNode;
        /// <summary>
        /// True exactly when ExpressionNode is set, so a lambda with a block body must leave
        /// ExpressionNode null.
        /// </summary>
        internal bool HasExpressionBody { get { return this.ExpressionNode != null; } }
    }
    internal class TYPEWITHATTRNODE : TYPEBASENODE {
        internal BASENODE AttributesNode;
        internal TYPEBASENODE TypeBaseNode;
    }
    // QUERY

    internal class QUERYEXPRNODE : BASENODE {
        /// <summary>
        /// A query expression begins with one from clause, and the later clauses follow as a chain
        /// under QueryBodyNode.
        /// </summary>
        internal FROMCLAUSENODE FromNode;
        internal BASENODE QueryBodyNode; // - chain
    }
    internal class FROMCLAUSENODE : BASENODE {
#pragma warning disable
        internal PARAMETERNODE ParameterNode;
        internal BASENODE ExpressionNode;
#pragma warning restore
    }
    /// <summary>
    /// Extends a from clause with an output lambda and a parameter product name, the same pair that
    /// the let and join clause nodes carry.
    /// </summary>
    internal class FROMCLAUSENODE2 : FROMCLAUSENODE {
        internal LAMBDAEXPRNODE OutputLambdaExpressionNode;
        internal string ParameterProductName;
    }
    internal class LETCLAUSENODE : BASENODE {
        // let 
        internal NAMENODE NameNode;
        internal BASENODE ExpressionNode;
        internal LAMBDAEXPRNODE OutputLambdaExpressionNode;
        internal string ParameterProductName;
        // Let can be invoked as combination of 
        //          .Select(x=>new{x=x,Square=x*x}) 
    }
    internal class WHERECLAUSENODE : BASENODE {
        // Linq where clause
        // equivalent    .Where(x=>x.balance>1000) 
        internal LAMBDAEXPRNODE LambdaExpressionNode;
    }
    internal class JOINCLAUSENODE : BASENODE {
        internal FROMCLAUSENODE InNode;
        internal LAMBDAEXPRNODE EqualLeftLambdaExpressionNode;
        internal LAMBDAEXPRNODE EqualRightLambdaExpressionNode;
        internal NAMENODE IntoNameNode;
        /// <summary>
        /// True exactly when an into name was parsed, and that name is the only thing that marks a
        /// join-into clause.
        /// </summary>
        internal bool IsJoinIntoClause { get { return this.IntoNameNode != null; } }
        internal LAMBDAEXPRNODE OutputLambdaExpressionNode;
        internal string ParameterProductName;
    }

    internal class ORDERBYCLAUSENODE : BASENODE {
        internal Ordering FirstOrdering;
        internal Ordering LastOrdering;
        /// <summary>
        /// Appends one ordering key in constant time by linking it after the LastOrdering tail, so
        /// keys stay in the order Add was called. When the list is empty, the first call sets both
        /// ends. For example, Add(a, false) then Add(b, true) gives FirstOrdering a, a.Next b and
        /// LastOrdering b, with b.Next null.
        /// </summary>
        internal void Add(LAMBDAEXPRNODE expr, bool descend) {
            Ordering order = new Ordering();
            order.LambdaExpressionNode = expr;
            order.ByDescending = descend;
            if (FirstOrdering == null) {
                FirstOrdering = order;
                LastOrdering = order;
            } else {
                LastOrdering.Next = order;
                LastOrdering = order;
            }
        }
        /// <summary>
        /// One ordering key with its direction, linked singly through Next, which is null at the
        /// tail.
        /// </summary>
        internal class Ordering {
            internal LAMBDAEXPRNODE LambdaExpressionNode;
            internal bool ByDescending;
            internal Ordering Next;
        }
    }
    internal class SELECTCLAUSENODE : BASENODE {
        internal LAMBDAEXPRNODE LambdaExpressionNode;
    }
    internal class GROUPCLAUSENODE : BASENODE {
        internal LAMBDAEXPRNODE ElementExpressionNode;
        internal LAMBDAEXPRNODE ByExpressionNode;
    }
    internal class QUERYCONTINUATIONNODE : BASENODE {
        internal NAMENODE NameNode;
        internal BASENODE QueryBodyNode;
    }

    // EXTENSIONS

    internal class CChainIterator {
        /// <summary>
        /// Iterator over one statement chain or one member chain. The constructor calls Reset, so a
        /// null start node, or one that is neither a statement nor in the MEMBER group, throws
        /// LogicError at construction. The first MoveNext yields the start node itself. For
        /// example, with s1 chained to s2, MoveNext returns true with s1, then true with s2, then
        /// false, and Current is then null.
        /// </summary>
        BASENODE chainStartNode;
        BASENODE currentNode;
        bool isStatementChain;
        bool started;

        internal CChainIterator(BASENODE start) {
            this.chainStartNode = start;
            Reset();
        }

        internal BASENODE Current() {
            // Current is null both before the first MoveNext and after the walk has passed the
            // last node.
            if (this.currentNode == null || !this.started)
                return null;

            return this.currentNode;
        }

        internal bool MoveNext() {
            if (!this.started) {
                this.started = true;
                this.currentNode = this.chainStartNode;
            }
            else if (this.isStatementChain) {
                // The cast fixed at Reset applies to every later node, so a chain that mixes in a
                // node of the other family throws an InvalidCastException here or at the member
                // cast below.
                this.currentNode = ((STATEMENTNODE)this.currentNode).NextNode;
            }
            else {
                this.currentNode = ((MEMBERNODE)this.currentNode).NextNode;
            }

            return (this.currentNode != null);
        }

        internal void Reset() {
            // Runs on every Reset as well as at construction, so the start node is checked again
            // each time.
            if (this.chainStartNode == null || (!this.chainStartNode.IsStatement && !this.chainStartNode.InGroup(NODEGROUP.MEMBER)))
                throw new LogicError("CChainIterator");

            this.currentNode = null;
            this.started = false;
            // This choice, taken from the start node only, decides which cast MoveNext uses for
            // the whole walk.
            this.isStatementChain = (this.chainStartNode != null) && this.chainStartNode.IsStatement;
        }
    }

    internal static class NodeUtil {
        /// <summary>
        /// Counts the elements of a right-nested list by following Operand2 through every node of
        /// listKind, then adds one for the non-list tail. For example, LIST(a, LIST(b, c)) gives 2
        /// list nodes plus the tail c, so 3. A single non-list node gives 1 and null gives 0. If a
        /// list-kind node is not a binary operator, the walk stops after counting it and adds no
        /// tail.
        /// </summary>
        internal static int CountAnyBinOpListNode(BASENODE listNode, NODEKIND listKind) {
            int count = 0;

            while (listNode != null && listNode.Kind == listKind) {
                BINOPNODE op = listNode.AsANYBINOP;
                listNode = op == null ? null : op.Operand2;
                ++count;
            }

            if (listNode != null) ++count;
            return count;
        }

        internal static int CountBinOpListNode(BASENODE pNode) {
            // Counts a plain comma-style list by fixing the list kind to NODEKIND.LIST.
            return CountAnyBinOpListNode(pNode, NODEKIND.LIST);
        }

        /// <summary>
        /// Counts the start node and every node after it along NextNode, giving 0 for null, with no
        /// check on node kinds.
        /// </summary>
        internal static int CountLinkedListNode(BASENODE node) {
            int count = 0;

            for (; node != null; node = node.NextNode) {
                count++;
            }
            return count;
        }
    }

}
