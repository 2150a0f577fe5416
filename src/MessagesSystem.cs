/*
 * Lazily created single shared holder of three message slots; Add overwrites only the first slot
 * and Clear empties all three.
 */
namespace UniverseConquest2
{
    class MessagesSystem
    {
        string[] messages;
        private static MessagesSystem instance;

        public static MessagesSystem GetInstance()
        {
            if (instance == null)
            {
                instance = new MessagesSystem();
                instance.messages = new string[3];                
                instance.messages[0] = null;
                instance.messages[1] = null;
                instance.messages[2] = null;
            }

            return instance;
        }

        public void Add(string msg)
        {
            messages[0] = msg;
        }

        public void Clear()
        {
            messages[0] = null;
            messages[1] = null;
            messages[2] = null;
        }

        /// <summary>
        /// Returns the live array, not a copy, so callers see later Add and Clear calls and their
        /// writes reach the shared slots.
        /// </summary>
        public string[] GetMessages()
        {
            return messages;
        }
    }
}
