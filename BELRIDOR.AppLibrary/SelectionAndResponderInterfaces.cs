/*
 * Declares two single-member interfaces: one marks an element as selectable through a settable
 * flag, the other lets a command source carry a Command of its own.
 */
using System.Data.Linq.Mapping;
using System.IO.Packaging;
using System.IO.IsolatedStorage;
using System.Security;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization.Json;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents.Serialization;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Shell;
using System.Windows.Xps.Serialization;
using System.Windows.Xps.Packaging;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Interop;
using System.Xml.XPath;
using BELRIDOR.FoundationLibrary;
using System.Security.Cryptography;
using System.Windows.Forms;

using System.Windows.Automation;
using System.Xml.Xsl;
using Ionic.Zip;
using System.ServiceModel;
using System.Diagnostics.Contracts;
using Microsoft.Win32;

namespace BELRIDOR.AppLibrary
{
  /// <summary>
  /// IsSelected is settable, so an owner can clear it on one element while setting it on another.
  /// </summary>
  public interface ISelectableElement
  {
    bool IsSelected { get; set; }
  }

  /// <summary>
  /// CustomCommand is get-only, so the implementer decides the command; callers cannot assign it.
  /// </summary>
  public interface IResponderCommandSource
  {
    Command CustomCommand { get; }
  }
}
