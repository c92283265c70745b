using ZalmeNo.Base;

namespace SolreTec.Common.Tools.Indexing
{
    // Binds to its player's model fields once it has a place index (subclasses declare their own Awake/OnEnable, so the setter does it).
    public abstract class AIndexedBinder : MonoBehaviourLight, IIndexed
    {
        private int _index;
        private bool _bound;

        public int Index
        {
            get => _index;
            set
            {
                if (_bound)
                {
                    _bound = false;
                    Unbind();
                }

                _index = value;
                if (_index > 0)
                {
                    _bound = true;
                    Bind();
                }
            }
        }

        protected virtual void Bind()
        {
        }

        protected virtual void Unbind()
        {
        }

        protected void OnDestroy()
        {
            if (_bound)
            {
                _bound = false;
                Unbind();
            }
        }
    }
}
