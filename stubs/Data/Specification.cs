// Stands in for the maker's IocUtils library: the filter and the navigation properties of a query.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace com.evrivo.NetStandardLib.IocUtils.Data
{
    public class Specification<T>
    {
        public Expression<Func<T, bool>> Criteria { get; set; }
        public List<string> IncludeStrings { get; set; } = new List<string>();
    }
}
