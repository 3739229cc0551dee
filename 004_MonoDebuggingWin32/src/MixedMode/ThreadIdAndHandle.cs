/*
 * Pairs a native thread id with the handle used to suspend and resume it.
 */
using System;

namespace Mono.Debugging.Win32.MixedMode;

public readonly record struct ThreadIdAndHandle(long Id, nuint Handle);
