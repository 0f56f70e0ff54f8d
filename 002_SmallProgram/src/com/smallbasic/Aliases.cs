using System;
namespace SmallProgram.com.smallbasic
{
#pragma warning disable 1591
	[System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.1")]
	public delegate void GetCurrentVersionCompletedEventHandler(System.Object sender, GetCurrentVersionCompletedEventArgs e);
	[System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.1")]
	public delegate void GetProgramDetailsCompletedEventHandler(System.Object sender, GetProgramDetailsCompletedEventArgs e);
	[System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.1")]
	public delegate void LoadProgramCompletedEventHandler(System.Object sender, LoadProgramCompletedEventArgs e);
	
	[System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.1")]
	public delegate void PublishProgramDetailsCompletedEventHandler(System.Object sender, PublishProgramDetailsCompletedEventArgs e);
	
	[System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.1")]
	public delegate void SaveProgramCompletedEventHandler(System.Object sender, SaveProgramCompletedEventArgs e);
	
	[System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.1")]
	public delegate void SubmitRatingCompletedEventHandler(System.Object sender, SubmitRatingCompletedEventArgs e);
}
namespace SmallProgram.britelio.smallprogram
{
#pragma warning disable 1591
	[System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.1")]
	public delegate void LoadProgramCompletedEventHandler(System.Object sender, LoadProgramCompletedEventArgs e);
	
	[System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.1")]
	public delegate void SaveProgramCompletedEventHandler(System.Object sender, SaveProgramCompletedEventArgs e);
}
