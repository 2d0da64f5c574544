/*
 * Holds a title and URL pair as plain get/set properties with no validation, so either value may
 * be null.
 */
using System;

namespace Pelranix.BelteDex.Data
{
    public class UrlInfo
    {
        String title;
        String url;

        /// <summary>
        /// Leaves both values null until the properties are set.
        /// </summary>
        public UrlInfo()
        {

        }
        public UrlInfo(String title, String url)
        {
            this.Title = title;
            this.Url = url;
        }

        public String Title
        {
            set
            {
                this.title = value;
            }
            get 
            {
                return this.title;
            }
        }
        public String Url
        {
            set
            {
                this.url = value;
            }
            get
            {
                return this.url;
            }
        }


    }
}
