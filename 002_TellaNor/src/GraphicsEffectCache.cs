#if __ANDROID__
#endif

namespace TellaNor
{
    public class GraphicsEffectCache
    {
        private const int MAX_CACHE_ENTRY = 32;
        public GraphicsEffectCache()
        {
            cache = new GraphicsEffect[MAX_CACHE_ENTRY];
            have = 0;
        }

        public void Store(GraphicsEffect obj)
        {
            if (have == MAX_CACHE_ENTRY)
            {
                aborted++;
                return;
            }
            cache[have] = obj;
            have++;
        }

        public GraphicsEffect Get()
        {
            requests++;
            if (have <= 0)
            {
                return null;
            }
            reused++;
            GraphicsEffect obj = cache[have - 1];
            have--;
            return obj;
        }

        public void Stat()
        {
 	   }

        private int reused;
        private int requests;
        private int aborted;
        private GraphicsEffect[] cache;
        private int have;
    }
}
