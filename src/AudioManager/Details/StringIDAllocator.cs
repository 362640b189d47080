using System.Collections.Generic;

namespace AudioManager.Details
{
    /// <summary>
    /// Gives each name a number: the same number for the same name, new numbers from 1 on. Zero
    /// means no number.
    /// </summary>
    public class StringIDAllocator
    {
        private Dictionary<string, int> m_Ids = new Dictionary<string, int>();

        /// <summary>
        /// The name's number; an unknown name gets the next one, or 0 when create is false.
        /// </summary>
        public int IDForString(string s, bool create = true)
        {
            int id;
            if (this.m_Ids.TryGetValue(s, out id))
            {
                return id;
            }
            if (!create)
            {
                return 0;
            }
            id = this.m_Ids.Count + 1;
            this.m_Ids.Add(s, id);
            return id;
        }
    }
}
