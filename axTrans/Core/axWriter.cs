/*
 * Abstract output side: data arrives per map object through AddParameter and is produced by Write.
 */
using axTrans.Map;


namespace axTrans.Core
{
    public abstract class axWriter : axAccessor
    {
        public axWriter(axMapRoot mapRoot)
            : base(mapRoot) { }

        public abstract void AddParameter(axMapObject mapObject, string strData);

        public abstract void Write();
    }
}
