/*
 * ResultEventArgs carries a result sequence whose setter is private. RDSCreatableObject creates
 * new instances of its runtime type through Activator, which needs a public parameterless
 * constructor on each subclass.
 */
using System;
using System.Collections.Generic;

namespace rds
{
    public class ResultEventArgs : EventArgs
    {
        public ResultEventArgs(IEnumerable<IRDSObject> result)
        {
            Result = result;
        }

        public IEnumerable<IRDSObject> Result
        {
            get;
            private set;
        }
    }

    public class RDSCreatableObject : RDSObject, IRDSObjectCreator
    {
        public virtual IRDSObject rdsCreateInstance()
        {
            return (IRDSObject)Activator.CreateInstance(this.GetType());
        }
    }
}
