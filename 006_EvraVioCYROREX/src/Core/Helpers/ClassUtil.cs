/*
 * Turns a lambda such as x => x.Name into the string "Name" by reading its member-access body.
 */
using System;
using System.Linq.Expressions;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class ClassUtil
    {
        public static string GetPropertyName<TModel, TProperty>(Expression<Func<TModel, TProperty>> property)
        {
            return ((MemberExpression)property.Body).Member.Name;
        }
    }
}
