/*
 * Holds a dictionary from TypeInfo to TypeInfo; the property is read-only, but its contents can be
 * changed.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Controllers;
using System.Reflection;

namespace Framework.Data.DAL
{
	public class DataStoreFeature
	{
		public IDictionary<TypeInfo, TypeInfo> DataStores { get; } = new Dictionary<TypeInfo, TypeInfo>();
	}
}
