/*
 * Plain-field copy of a cookie's name, value, domain and path that serializers can store, with
 * converters back into System.Net cookies.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace AlvaLin
{
    [Serializable]
    public class SerializeableCookie
    {
        public string Domain;
        public string Name;
        public string Value;
        public string Path;

        /// <summary>
        /// The Cookie constructor takes the path before the domain. An invalid name makes it throw.
        /// </summary>
        public static Cookie CreateCookie(SerializeableCookie c)
        {
            return new Cookie(c.Name, c.Value, c.Path, c.Domain);
        }

        public static CookieCollection Convert(List<SerializeableCookie> cookieList)
        {
            CookieCollection collection = new CookieCollection();

            foreach (var item in cookieList)
            {
                collection.Add(CreateCookie(item));
            }

            return collection;
        }
    }
}
