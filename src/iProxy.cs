/*
 * Holds one proxy's name, ID and URL. Constructors given no id draw a new one from
 * general.getNEWpid, a blank name falls back to the URL, and the empty constructor leaves all
 * three null.
 */
using System;

namespace IEProxySwitch
{
    public class iProxy
    {

        public String name;
        public String id;
        public String url;

        public iProxy() { 
        }

        public iProxy(String url) {
            name = url;
            this.url = url;
            id = general.getNEWpid();
        }

        public iProxy(String url, String name)
        {
            if (name.Trim() == "") this.name = url;
           else this.name = name;
            this.url = url;
            id = general.getNEWpid();
        }

        public iProxy(String url, String name, String id)
        {
            if (name.Trim() == "") this.name = url;
          else this.name = name;
            this.id = id;
            this.url = url;
        }
    }
}
