/*
 * Declares a static, empty name-to-resource Hashtable, and getResource returns null for any name.
 */
using System.Windows.Forms;
using System.Collections;

namespace dk.dalvilix.Resource
{
    public class Resource
    {
	private static System.Collections.Hashtable name2resource = new System.Collections.Hashtable();
	public Resource()
	{
	}

        public static object getResource(string name)
        {
            return null;
        }
    }
}
