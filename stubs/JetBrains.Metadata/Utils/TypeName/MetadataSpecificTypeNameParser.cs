// Replacement for JetBrains.Metadata's MetadataSpecificTypeNameParser: parses a CLR type name
// ("N.List`1[[System.Int32, mscorlib]][,]&, Asm") into a metadata type.
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;

namespace JetBrains.Metadata.Utils.TypeName
{
  public class MetadataSpecificTypeNameParser
  {
    private readonly string myText;
    private readonly ITypeInfoByNameProvider myProvider;
    private readonly bool mySearchReferencedAssemblies;
    private int myPosition;
    private const int Pointer = -1;
    private const int ByRef = -2;

    public MetadataSpecificTypeNameParser([NotNull] string typeName, [NotNull] ITypeInfoByNameProvider provider, bool searchReferencedAssemblies)
    {
      myText = typeName;
      myProvider = provider;
      mySearchReferencedAssemblies = searchReferencedAssemblies;
    }

    /// <summary>
    /// NullType.Instance when the provider finds no definition; throws FormatException for a
    /// malformed name.
    /// </summary>
    [NotNull]
    public IMetadataType Parse()
    {
      var type = ParseType(false);
      if (myPosition != myText.Length)
        throw new FormatException($"Unexpected '{myText[myPosition]}' at {myPosition} in type name '{myText}'");
      return type;
    }

    [NotNull]
    private IMetadataType ParseType(bool inBrackets)
    {
      var name = ReadUntil("[],&*").Trim();
      if (name.Length == 0)
        throw new FormatException($"Missing name at {myPosition} in type name '{myText}'");
      var arguments = new List<IMetadataType>();
      if (Peek(0) == '[' && Peek(1) != ']' && Peek(1) != ',' && Peek(1) != '*')
      {
        myPosition++;
        do
        {
          var qualified = Peek(0) == '[';
          if (qualified)
            myPosition++;
          arguments.Add(ParseType(qualified));
          if (qualified)
            Expect(']');
        } while (TryTake(','));
        Expect(']');
      }

      var suffixes = ReadSuffixes();
      AssemblyNameInfo assemblyName = null;
      if (TryTake(','))
        assemblyName = new AssemblyNameInfo(ReadUntil(inBrackets ? "]" : "").Trim());

      var typeInfo = myProvider.GetTypeInfoFromQualifiedName(name, assemblyName, mySearchReferencedAssemblies);
      IMetadataType type = typeInfo == null ? (IMetadataType) NullType.Instance : new MetadataClassType(typeInfo, arguments.ToArray());
      foreach (var suffix in suffixes)
        type = suffix == Pointer ? new MetadataPointerType(type) : suffix == ByRef ? (IMetadataType) new MetadataReferenceType(type) : new MetadataArrayType(type, (uint) suffix);
      return type;
    }

    /// <summary>
    /// Pointer and ByRef for '*' and '&amp;', an array's rank otherwise.
    /// </summary>
    [NotNull]
    private List<int> ReadSuffixes()
    {
      var suffixes = new List<int>();
      while (true)
      {
        if (TryTake('*'))
          suffixes.Add(Pointer);
        else if (TryTake('&'))
          suffixes.Add(ByRef);
        else if (Peek(0) == '[' && (Peek(1) == ']' || Peek(1) == ',' || Peek(1) == '*'))
        {
          myPosition++;
          var rank = 1;
          for (; !TryTake(']'); myPosition++)
            rank += myText[myPosition] == ',' ? 1 : 0;
          suffixes.Add(rank);
        }
        else
          return suffixes;
      }
    }

    [NotNull]
    private string ReadUntil([NotNull] string stops)
    {
      var start = myPosition;
      while (myPosition < myText.Length && stops.IndexOf(myText[myPosition]) < 0)
        myPosition += myText[myPosition] == '\\' ? 2 : 1;
      myPosition = Math.Min(myPosition, myText.Length);
      return myText.Substring(start, myPosition - start).Replace("\\", "");
    }

    private char Peek(int ahead) => myPosition + ahead < myText.Length ? myText[myPosition + ahead] : '\0';

    private bool TryTake(char c)
    {
      if (Peek(0) != c)
        return false;
      myPosition++;
      return true;
    }

    private void Expect(char c)
    {
      if (!TryTake(c))
        throw new FormatException($"Expected '{c}' at {myPosition} in type name '{myText}'");
    }
  }
}
