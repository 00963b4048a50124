/*
 * Maps 17 effect names to the numbers 1 through 17 in a read-only dictionary. Lookups are
 * case-sensitive under the default string comparer, and the indexer throws KeyNotFoundException
 * for a name that is not listed.
 */
using System.Collections.Generic;
using System.Collections.Immutable;

namespace HidDeviceAccessLibrary
{
  public static class EffectValue
  {
    /// <summary>
    /// The collection initializer calls Dictionary.Add, so a repeated name would throw when the
    /// static class is first initialized.
    /// </summary>
    public static readonly ImmutableDictionary<string, int> EffectSettingDictionary = ImmutableDictionary.ToImmutableDictionary(new Dictionary<string, int>() {
      { "Blank", 1 },
      { "ActiveWaking", 2 },
      { "ActiveDirection", 3 },
      { "ActiveEnding", 4 },
      { "ActiveThinking", 5 },
      { "ActiveTalking", 6 },
      { "MicsOffStart", 7 },
      { "MicsOff", 8 },
      { "MicsOffEnd", 9 },
      { "Alert", 10 },
      { "AlertShort", 11 },
      { "NtfIncoming", 12 },
      { "NtfUnheard", 13 },
      { "DoNotDisturb", 14 },
      { "BTConnect", 15 },
      { "BTDisconnect", 16 },
      { "Error", 17 },
    });
  }
}
