/*
 * Finds source documents for a module by querying the running soft-debugger session for type and
 * method mirrors, instead of reading a symbol file. Both GetDocument overloads first collect the
 * methods of types under the requested short name whose source file matches the request. They can
 * refresh the session's types first. They then build a document from the first matching method
 * location. Lookup by token, listing all documents and the unmanaged reader return null or an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Client.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Util;
using Microsoft.DiaSymReader;
using Mono.Debugger.Soft;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo;
using Mono.Debugging.Soft.SoftDebuggerManagedSymbols;
using Mono.Debugging.Soft.Utils;

namespace Mono.Debugging.Soft.ModuleSymbols.Runtime
{
    public class SoftRuntimeSymbolsReader : ISymbolsReader
    {
        [NotNull] private readonly SoftDebuggerModuleInfo myModuleInfo;
        /// <summary>
        /// When true, each GetDocument call refreshes the types for the requested path before
        /// querying the module.
        /// </summary>
        private readonly bool myShouldUpdateTypes;

        [NotNull]
        private SoftDebuggerSession Session => myModuleInfo.Session;

        public SoftRuntimeSymbolsReader(
            [NotNull] SoftDebuggerModuleInfo moduleInfo,
            [NotNull] IPathResolutionManager pathResolutionManager,
            bool shouldUpdateTypes)
        {
            myModuleInfo = moduleInfo;
            myShouldUpdateTypes = shouldUpdateTypes;
            PathResolutionManager = pathResolutionManager;
        }

        public IPathResolutionManager PathResolutionManager { get; }

        public IManagedSymbolMethod GetMethod(uint token)
        {
            return null;
        }

        public IManagedSymbolDocument GetDocument(ISymbolUrl url)
        {
            // The methods are filtered here by source file, and the same matching is applied again
            // to each method's first location.
            var methods = GetMethods(
                url.ShortName,
                myShouldUpdateTypes,
                m => m.SourceFile != null && url.Match(m.SourceFile));

            return GetDocumentFromMethods(
                methods,
                location => location.SourceFile != null && url.Match(location.SourceFile));
        }

        public IManagedSymbolDocument GetDocument(IUserDebugPath userPath)
        {
            var methods = GetMethods(
                userPath.ShortName,
                myShouldUpdateTypes,
                m => m.SourceFile != null && userPath.Match(m.SourceFile));

            return GetDocumentFromMethods(
                methods,
                location => location.SourceFile != null && userPath.Match(location.SourceFile));
        }

        public IReadOnlyList<IManagedSymbolDocument> GetDocuments()
        {
            return EmptyList<IManagedSymbolDocument>.Instance;
        }

        public T TryGetUnmanagedReader<T>()
            where T : class, ISymUnmanagedReader
        {
            return null;
        }

        [NotNull]
        private MethodMirror[] GetMethods(ShortName shortName, bool shouldUpdateTypes,
            Func<MethodMirror, bool> match)
        {
            // The refresh runs before GetTypes so that the query sees any types it adds.
            if (shouldUpdateTypes)
                TypeMirrorUtil.UpdateTypesForPath(Session, shortName);

            return myModuleInfo
                .GetTypes(shortName)
                .SelectMany(x => x.GetMethods())
                .Where(match)
                .ToArray();
        }

        /// <summary>
        /// Returns null when the array is empty or no method has both a source file and a first
        /// location that passes the match.
        /// </summary>
        [CanBeNull]
        private IManagedSymbolDocument GetDocumentFromMethods(MethodMirror[] methods, Func<Location, bool> match)
        {
            foreach (var methodMirror in methods)
            {
                var symbolUrl = methodMirror.SourceFile;
                if (symbolUrl == null) continue;

                // Only the first location of each method is checked, and methods without locations
                // are skipped.
                var location = methodMirror
                    .Locations
                    .FirstOrDefault();

                if (location == null) continue;
                if (!match(location))
                    continue;

                // The document gets the whole methods array, not just the method that matched. It
                // also gets that location's source file hash.
                return new SoftDebuggerManagedSymbolDocument(symbolUrl, location.SourceFileHash, methods, Session);
            }

            return null;
        }
    }
}
