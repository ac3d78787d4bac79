namespace Pelnorex
{
    [System.Flags]
    internal enum NODEGROUP
    {
        NONE = 0,
        AGGREGATE = 0x01,   // class, struct, interface, enum, delegate
        TYPE = 0x02,        // type nodes
        MEMBER = 0x04,      // MEMBERNODE kinds
        METHOD = 0x08,      // METHOD, CTOR, DTOR, OPERATOR
        FIELD = 0x10,       // FIELD, CONST
        PROPERTY = 0x20,    // PROPERTY, INDEXER
        STATEMENT = 0x40,
        EXPRESSION = 0x80,
        KEYED = 0x100,      // namespaces, types and members
    }
}
