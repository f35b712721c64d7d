/*
 * Declares enums for the virtual framework: disk provisioning type, machine power state and guest
 * operating system. MachineState and MachineGuestOs are marked Serializable, while
 * DiskProvisioningType is not. Guest OS members have no explicit values, so each one is numbered
 * by its position from zero, and inserting or reordering members changes the number of every later
 * member wherever the numeric value is stored or sent.
 */
#region using

using System;
using Jalderia.Common;
using Jalderia.Common.Security;

#endregion

namespace Jalderia.ObjectModel.VirtualFramework
{
	/// <summary>
	/// By declaration order Thick is zero and Thin is one, and IDisks.CreateDisk takes this type to
	/// choose how a disk is provisioned.
	/// </summary>
	public enum DiskProvisioningType
	{
		/// <summary>
		/// Fat disk
		/// </summary>
		Thick,
		/// <summary>
		/// Thin Provision disk
		/// </summary>
		Thin
	};

	/// <summary>
	/// Virtual machine state
	/// </summary>
	[Serializable]
	public enum MachineState
	{
		/// <summary>
		/// Being first, PoweredOff is zero and the default MachineState.
		/// </summary>
		PoweredOff,
		PoweredOn,
		Suspended
	}

	/// <summary>
	/// Supported Guest OSes.
	/// </summary>
	[Serializable]
	public enum MachineGuestOs
	{
		/// <summary>
		/// Being first, otherGuest64 is zero and is the value an unset MachineGuestOs holds.
		/// </summary>
		otherGuest64,
		asianux3_64Guest,
		asianux3Guest,
		asianux4_64Guest,
		asianux4Guest,
		centos64Guest,
		centosGuest,
		darwin64Guest,
		darwinGuest,
		debian4_64Guest,
		debian4Guest,
		debian5_64Guest,
		debian5Guest,
		dosGuest,
		eComStationGuest,
		freebsd64Guest,
		freebsdGuest,
		mandriva64Guest,
		mandrivaGuest,
		netware4Guest,
		netware5Guest,
		netware6Guest,
		nld9Guest,
		oesGuest,
		openServer5Guest,
		openServer6Guest,
		oracleLinux64Guest,
		oracleLinuxGuest,
		os2Guest,
		other24xLinux64Guest,
		other24xLinuxGuest,
		other26xLinux64Guest,
		other26xLinuxGuest,
		otherGuest,
		otherLinux64Guest,
		otherLinuxGuest,
		redhatGuest,
		rhel2Guest,
		rhel3_64Guest,
		rhel3Guest,
		rhel4_64Guest,
		rhel4Guest,
		rhel5_64Guest,
		rhel5Guest,
		rhel6_64Guest,
		rhel6Guest,
		sjdsGuest,
		sles10_64Guest,
		sles10Guest,
		sles11_64Guest,
		sles11Guest,
		sles64Guest,
		slesGuest,
		solaris10_64Guest,
		solaris10Guest,
		solaris6Guest,
		solaris7Guest,
		solaris8Guest,
		solaris9Guest,
		suse64Guest,
		suseGuest,
		turboLinux64Guest,
		turboLinuxGuest,
		ubuntu64Guest,
		ubuntuGuest,
		unixWare7Guest,
		win2000AdvServGuest,
		win2000ProGuest,
		win2000ServGuest,
		win31Guest,
		win95Guest,
		win98Guest,
		windows7_64Guest,
		windows7Guest,
		windows7Server64Guest,
		winLonghorn64Guest,
		winLonghornGuest,
		winMeGuest,
		winNetBusinessGuest,
		winNetDatacenter64Guest,
		winNetDatacenterGuest,
		winNetEnterprise64Guest,
		winNetEnterpriseGuest,
		winNetStandard64Guest,
		winNetStandardGuest,
		winNetWebGuest,
		winNTGuest,
		winVista64Guest,
		winVistaGuest,
		winXPHomeGuest,
		winXPPro64Guest,
		winXPProGuest,
		/// <summary>
		/// The Windows 8 members come last, so they have the highest values, and adding members
		/// only at the end keeps every earlier number.
		/// </summary>
		windows8_64Guest,
		windows8Guest,
		windows8Server64Guest
	};
}
