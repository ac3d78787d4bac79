/*
 * Wraps single IL instructions so they can be stored and written later through
 * System.Reflection.Emit. Each object holds an ILCODE, which Emit turns into an OpCode with
 * ILGENREC.ILCodeToOpCode; when that mapping fails nothing is written and no error is raised. Each
 * subclass adds one operand, and the operand's C# type selects the matching ILGenerator.Emit
 * overload, so the byte, sbyte, short and int forms write operands of 1, 1, 2 and 4 bytes.
 */
using System.Reflection.Emit;

namespace Pelnorex
{
    /*
     *  ILInstruction
     */
    internal class ILInstruction
    {
        internal ILCODE Code;

        /// <summary>
        /// Leaves Code at its default value, so it must be set before Emit.
        /// </summary>
        internal ILInstruction() { }

        internal ILInstruction(ILCODE code)
        {
            this.Code = code;
        }

        /// <summary>
        /// Writes the opcode alone; subclasses override this to append their Arg.
        /// </summary>
        internal virtual void Emit(ILGenerator gen)
        {
            OpCode code;
            if (ILGENREC.ILCodeToOpCode(Code, out code)) {
                gen.Emit(code);
            }
        }
    }

    /*
     *  ILInstruction_Byte
     */
    internal class ILInstruction_Byte: ILInstruction
    {
        internal byte Arg;

        /// <summary>
        /// Leaves Code at its default and Arg at 0.
        /// </summary>
        internal ILInstruction_Byte() {}

        internal ILInstruction_Byte(ILCODE code, byte arg): base(code)
        {
            this.Arg = arg;
        }

        internal override void Emit(ILGenerator gen)
        {
            OpCode code;
            if (ILGENREC.ILCodeToOpCode(Code, out code)) {
                gen.Emit(code, Arg);
            }
        }
    }

    /*
     *  ILInstruction_SByte
     */
    internal class ILInstruction_SByte: ILInstruction
    {
        internal sbyte Arg;

        internal ILInstruction_SByte() {}

        internal ILInstruction_SByte(ILCODE code, sbyte arg): base(code)
        {
            this.Arg = arg;
        }

        internal override void Emit(ILGenerator gen)
        {
            OpCode code;
            if (ILGENREC.ILCodeToOpCode(Code, out code)) {
                gen.Emit(code, Arg);
            }
        }
    }

    /*
     *  ILInstruction_Int16
     */
    internal class ILInstruction_Int16: ILInstruction
    {
        internal short Arg;

        internal ILInstruction_Int16() {}

        internal ILInstruction_Int16(ILCODE code, short arg): base(code)
        {
            this.Arg = arg;
        }

        internal override void Emit(ILGenerator gen)
        {
            OpCode code;
            if (ILGENREC.ILCodeToOpCode(Code, out code)) {
                gen.Emit(code, Arg);
            }
        }
    }

    /*
     *  ILInstruction_Int32
     */
    internal class ILInstruction_Int32: ILInstruction
    {
        internal int Arg;

        internal ILInstruction_Int32() {}

        internal ILInstruction_Int32(ILCODE code, int arg): base(code)
        {
            this.Arg = arg;
        }

        internal override void Emit(ILGenerator gen)
        {
            OpCode code;
            if (ILGENREC.ILCodeToOpCode(Code, out code)) {
                gen.Emit(code, Arg);
            }
        }
    }
}
