using System.Linq; 
using System.Collections.Generic; 
using System;
using DorbeVex.Client.Library.Core;
 
namespace DorbeVex.Client.Library.Core.Delete 
{ 
 /// <summary> 
 /// Get a list of items from the old selection that don't exist in the new selection 
 /// </summary> 
 public class ProtectHistoryUpdate 
 { 
 public ProtectHistoryUpdate(VALSAFEN.Client.Core.Engines.Backup.FileSet.Fileset oldSet, VALSAFEN.Client.Core.Engines.Backup.FileSet.Fileset newSet) 
 { 
 if (oldSet == null) 
 { 
 throw new ArgumentNullException("oldSet"); 
 } 
 if (newSet == null) 
 { 
 throw new ArgumentNullException("newSet"); 
 } 
  
 /* Find out if any of the inclusions in the old set are removed in the new set, 
 If so get a list of the files to remove */ 
 this.mForgotten = oldSet.GetInclusions().Where(s => !newSet.Includes(s)).ToList(); 
  
 this.mToSkip = new List<string>(); 
  
 // For each dropped inclusion, any paths the new set still includes beneath it are collected for
 // skipping.
 foreach (string inc in mForgotten) 
 { 
 mToSkip.AddRange(newSet.GetInclusions(inc)); 
 } 
  
 // Exclusions of the new set go into ToRemove after the skip list is built, so they never add
 // entries to ToSkip.
 mForgotten.AddRange(newSet.GetExclusions()); 
 } 
  
 /// <summary> 
 /// List of files to be removed from history file 
 /// </summary> 
 public List<string> ToRemove 
 { 
 get {return mForgotten;} 
 } 
  
 /// <summary> 
 /// List of files to be skipped in the next diff archive 
 /// </summary> 
 public List<string> ToSkip 
 { 
 get {return mToSkip;} 
 } 
 
 private readonly List<string> mForgotten; 
 private readonly List<string> mToSkip; 
 } 
} 
