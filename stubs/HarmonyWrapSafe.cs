// Stand-in for HarmonyX's HarmonyWrapSafe attribute, which Lib.Harmony lacks: a marker only, so
// Harmony here does not wrap the patches in a catch.
using System;

namespace HarmonyLib;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class HarmonyWrapSafe : Attribute;
