/*
 * Groups a name with a read-only list of VorlageFeld entries.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.Druck.Vorlagen;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// Record equality compares Felder by reference, not by contents.
/// </summary>
public record FeldGruppe(string Name, IReadOnlyList<VorlageFeld> Felder);
