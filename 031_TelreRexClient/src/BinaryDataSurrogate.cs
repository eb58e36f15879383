/*
 * Replaces BinaryData with a small BinaryDataId holding a Guid while a data contract is
 * serialized, putting the bytes into the shared BinaryDataStorage, and turns the id back into
 * BinaryData on deserialization. Ids only resolve if that storage holds them, so it must be loaded
 * from the archive before reading and saved to it after writing.
 */
using System;
using System.CodeDom;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.Client
{
	[DataContract(Namespace = "BinaryDataId")]
	public class BinaryDataId
	{
		[DataMember(Name = "Value")] public Guid Value { get; set; }
	}

	public class BinaryDataSurrogate : ISerializationSurrogateProvider
	{
		private readonly BinaryDataStorage _binaryDataStorage;

		public BinaryDataSurrogate(BinaryDataStorage binaryDataStorage)
		{
			_binaryDataStorage = binaryDataStorage;
		}

		public Type GetDataContractType(Type type)
		{
			if (type == typeof(BinaryData))
				return typeof(BinaryDataId);
			return type;
		}

		public object GetObjectToSerialize(object obj, Type targetType)
		{
			if (obj is not BinaryData binaryData) 
				return obj;
			// Equal content gets the same Guid, so repeated blobs are written once.
			return new BinaryDataId {Value = _binaryDataStorage.SaveBytes(binaryData)};
		}

		public Type GetSurrogateType(Type type)
		{
			if (type == typeof(BinaryData))
				return typeof(BinaryDataId);
			if (type == typeof(BinaryDataId))
				return typeof(BinaryData);
			return type;
		}

		public object? GetDeserializedObject(object obj, Type targetType)
		{
			if (obj is not BinaryDataId binaryDataId)
				return obj;
			// An id missing from storage makes LoadBytes report it and return null, so the member
			// is set to null.
			return _binaryDataStorage.LoadBytes(binaryDataId.Value);
		}

		public object? GetCustomDataToExport(MemberInfo memberInfo, Type dataContractType)
		{
			return null;
		}

		public object? GetCustomDataToExport(Type clrType, Type dataContractType)
		{
			return null;
		}

		public void GetKnownCustomDataTypes(Collection<Type> customDataTypes)
		{
		}

		public Type? GetReferencedTypeOnImport(string typeName, string typeNamespace, object customData)
		{
			// On import a type named BinaryDataId maps back to BinaryData, whatever its namespace.
			if (!typeName.Equals(nameof(BinaryDataId)))
				return null;
			return typeof(BinaryData);
		}

		public CodeTypeDeclaration ProcessImportedType(CodeTypeDeclaration typeDeclaration, CodeCompileUnit compileUnit)
		{
			return typeDeclaration;
		}
	}
}
