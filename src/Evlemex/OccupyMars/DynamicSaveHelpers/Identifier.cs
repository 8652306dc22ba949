/*
 * Wraps a function that turns objects of one type into a save identifier string, so a list of
 * these wrappers can pick the naming rule for any object by its type.
 */
using System;

namespace Evlemex.OccupyMars.DynamicSaveHelpers
{
	public class Identifier<T> : SmartDynamicSaveHelper.ISingleTypeIdentifier
	{
		readonly Func<T, string> identifierCreationMethod;

		public Identifier(Func<T, string> identifierCreationMethod)
		{
			this.identifierCreationMethod = identifierCreationMethod ?? throw new ArgumentNullException(nameof(identifierCreationMethod));
		}

		public bool TryGetIdentifier(object obj, out string identifier)
		{
			// Null or an object of any other type gives false and a null identifier.
			if (obj is T)
			{
				var typed = (T)obj;
				identifier = identifierCreationMethod(typed);
				return true;
			}
			identifier = null;
			return false;
		}
	}

	public static class Identifier
	{
		public static Identifier<T> Of<T>(Func<T, string> identifierCreationMethod)
		{
			return new Identifier<T>(identifierCreationMethod);
		}
	}
}
