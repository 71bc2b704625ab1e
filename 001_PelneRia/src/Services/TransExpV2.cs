using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace PelneRia.Services
{
    /// <summary>
    /// Copies an object into a new TOut: every settable property of TOut takes the value of the
    /// TIn property of the same name and type. The copy is compiled once for each pair of types.
    /// </summary>
    public static class TransExpV2<TIn, TOut>
    {
        private static readonly Func<TIn, TOut> cache = GetFunc();

        private static Func<TIn, TOut> GetFunc()
        {
            ParameterExpression parameter = Expression.Parameter(typeof(TIn), "p");
            List<MemberBinding> bindings = new List<MemberBinding>();
            foreach (PropertyInfo property in typeof(TOut).GetProperties())
            {
                PropertyInfo source = typeof(TIn).GetProperty(property.Name);
                if (property.CanWrite && source != null && source.CanRead && source.PropertyType == property.PropertyType)
                {
                    bindings.Add(Expression.Bind(property, Expression.Property(parameter, source)));
                }
            }
            MemberInitExpression init = Expression.MemberInit(Expression.New(typeof(TOut)), bindings);
            return Expression.Lambda<Func<TIn, TOut>>(init, parameter).Compile();
        }

        public static TOut Trans(TIn tIn)
        {
            return cache(tIn);
        }
    }
}
