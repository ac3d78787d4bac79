/*
 * Binds the attributes recorded on generic type parameters and emits them onto the matching
 * GenericTypeParameterBuilder. CompileParamList makes one binder for each type parameter that has
 * attributes, picks its builder, and processes each attribute entry not yet marked as failed.
 */
namespace Pelnorex
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Reflection.Emit; 
    
    internal class TypeVarAttrBind : AttrBind
    {
        internal GenericTypeParameterBuilder TypeParameterBuilder;

        // See comments in AttrBind.Init for details.
        public static void CompileParamList(COMPILER compiler, PARENTSYM firstDeclSym, TypeArray typeVariables)
        {
            for (int i = 0; i < typeVariables.Count; i++)
            {
                TYVARSYM typeVar = typeVariables.ItemAsTYVARSYM(i);
                if (typeVar.AttributeList.Count == 0)
                    continue;
                TypeVarAttrBind binder = new TypeVarAttrBind(compiler, typeVar, null);
                // Method type parameters use the method's builders at their own Index, and class
                // type parameters use the class's builders at TotalIndex. A null array or an index
                // outside it leaves TypeParameterBuilder null, and EmitCustomAttribute then does
                // nothing.
                Type[] builders = firstDeclSym is METHSYM ? (firstDeclSym as METHSYM).GenericParameterTypes : typeVar.ClassSym.GenericParameterTypes;
                int at = typeVar.IsMethodTypeVariable ? typeVar.Index : typeVar.TotalIndex;
                binder.TypeParameterBuilder = builders != null && at >= 0 && at < builders.Length ? builders[at] as GenericTypeParameterBuilder : null;

                foreach (ATTRINFO attr in typeVar.AttributeList)
                {
                    if (!attr.HadError)
                    {
                        // Each entry is bound in its own context symbol, which is set before
                        // ProcessAll because the binder was built with a null context.
                        binder.contextSym = attr.ContextSym;
                        int errorCount = compiler.ErrorCount();

                        binder.ProcessAll(attr.AttributeNode, null);
                        // Any rise in the compiler's error count during ProcessAll marks the entry
                        // as failed, so later calls skip it.
                        if (errorCount != compiler.ErrorCount())
                        {
                            attr.HadError = true;
                        }
                    }
                }
            }
        }

        protected TypeVarAttrBind(COMPILER compiler, TYVARSYM var, PARENTSYM context)
            : base(compiler, false)
        {
            sym = var;

            Init(AttributeTargets.GenericParameter, context);
        }

        internal override void EmitCustomAttribute(CustomAttributeBuilder caBuilder)
        {
            if (caBuilder == null)
                return;

            if (TypeParameterBuilder == null)
                return;

            try
            {
                TypeParameterBuilder.SetCustomAttribute(caBuilder);
            }
            catch (ArgumentException)
            {
                // this exception can be thrown when the custom attribute constructor throws
            }
            catch (InvalidOperationException)
            {
                // ok to swallow.
            }
        }

    }
}
