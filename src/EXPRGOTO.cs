using System;

namespace Pelnorex
{
    internal class EXPRGOTO: EXPRSTMT
    {
        /// <summary>
        /// Holds either a name string or a resolved label; each getter returns null for the other
        /// kind.
        /// </summary>
        private object labelObjct;

        internal String LabelName
        {
            get
            {
                return labelObjct as String ;
            }
            set
            {
                this.labelObjct = value;
            }
        }

        internal EXPRLABEL LabelExpr
        {
            get { return labelObjct as EXPRLABEL; }
            set { this.labelObjct = value; }
        }

        internal SCOPESYM CurrentScopeSym;
        internal SCOPESYM TargetScopeSym;
        internal EXPRGOTO PreviousExpr;

    }
}
