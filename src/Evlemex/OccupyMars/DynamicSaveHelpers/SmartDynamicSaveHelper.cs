/*
 * Extends the cached save helper so objects can save and load their own values without building
 * tags by hand. Each object is named by the first registered identifier that accepts its type.
 * That name alone is the tag for the object's main save, while named values put a caller
 * identifier in front of it. The identifier list is fixed at construction.
 */
using System;
using System.Collections.Generic;

namespace Evlemex.OccupyMars.DynamicSaveHelpers
{
	public class SmartDynamicSaveHelper : DynamicSaveHelper, ISmartSaveHelper
	{
		public interface ISingleTypeIdentifier
		{
			bool TryGetIdentifier(object obj, out string identifier);
		}

		LinkedList<ISingleTypeIdentifier> singleTypeIdentifiers;

		public SmartDynamicSaveHelper(string file, params ISingleTypeIdentifier[] identifiersGenerationPerType) : base(file)
		{
			this.singleTypeIdentifiers = new LinkedList<ISingleTypeIdentifier>();
			foreach (ISingleTypeIdentifier id in identifiersGenerationPerType)
				singleTypeIdentifiers.AddLast(id);
		}

		protected virtual string CreateTagFrom(object obj, string identifier)
        {
			// There is no separator: the identifier "visited" and an object named "rover7" give
			// the tag "visitedrover7".
			return identifier + GetIdentifierFor(obj);
        }

		public T Load<T>(object obj, string identifier)
		{
			return Load<T>(CreateTagFrom(obj,identifier));
		}

		public T LoadSaveFor<T>(object obj)
		{
			return Load<T>(GetIdentifierFor(obj));
		}

		public bool Exists(object obj, string identifier)
		{
			return Exists(CreateTagFrom(obj, identifier));
		}

		public bool ExistsSaveFor(object obj)
        {
			return Exists(GetIdentifierFor(obj));
        }

        protected string GetIdentifierFor(object obj)
        {
            // Identifiers are tried in constructor order, so when two accept the same type the
            // earlier one wins.
            foreach (ISingleTypeIdentifier id in singleTypeIdentifiers)
            {
                if (id.TryGetIdentifier(obj, out string identifier))
                    return identifier;
            }
            throw new Exception(this + " could not create save identifier for " + obj + " of type " + obj.GetType() + "! Missing identifier declaration in " + nameof(SmartDynamicSaveHelper) + " constructor?");
        }

        public void SaveData<T>(object obj, T saveObject)
        {
            Save(GetIdentifierFor(obj), saveObject);
        }

        public void SaveValueFor<T>(object obj, string identifier, T value)
        {
	        Save(CreateTagFrom(obj, identifier),value);
        }

        public void SaveFact(object obj, string identifier)
		{
	        // Writes true only when the tag is missing, so repeated calls save the value once.
	        if(!Exists(obj,identifier)) 
		        SaveValueFor<bool>(obj,identifier,true);
		}
    }
}
