/*
 * Runs a borderless, fixed-layout setup wizard that installs, updates, reinstalls or uninstalls
 * the app and its Premiere connectors. Six card panels share one content area. The `page` field
 * picks which card is shown, and RefreshPage rewrites the titles, step markers and button captions
 * from `page` plus the remove, busy, done, failed and cancelled flags. Next and Back move between
 * pages, and Next hands off to Run, which does the work on a background task while Progress
 * marshals updates back to the UI thread. Page changes can crossfade: ShowPage captures before and
 * after bitmaps into StageFrame, and a timer animates its Progress.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Web.Script.Serialization;
namespace RenriMex{internal sealed class SetupForm:Form
{
/// <summary>
/// preview keeps the action button disabled and makes RemoveSelectedConnectors do nothing;
/// connectorsOnly skips the location page and applies connectors instead of a full install.
/// </summary>
readonly bool preview;readonly bool connectorsOnly;
/// <summary>
/// keyboardNavigation suppresses crossfades until the next mouse press on a SetupButton;
/// fittingWindow stops FitWorkingArea from re-entering itself while it rescales.
/// </summary>
bool remove,busy,done,failed,reinstallMode,keyboardNavigation,fittingWindow;
/// <summary>
/// Volatile because the background task reads it through the cancel delegate passed to the
/// maintenance routines.
/// </summary>
volatile bool cancelled;
/// <summary>
/// page indexes `pages`: 0 location, 1 Premiere versions, 2 summary, 3 progress or failure, 4
/// finish, 5 language picker.
/// </summary>
int page;string target;string installationLog;Exception lastFailure;
/// <summary>
/// Detected once at construction; Next compares it with a fresh detection of the chosen folder.
/// </summary>
readonly ExistingInstallation existing;
readonly Panel content;readonly Panel appearancePanel;
readonly SetupProgress bar;
readonly Label title,subtitle,status,detail,versionText;
readonly SetupButton action,back,appearance,reinstall,uninstall;
readonly ComboBox language,theme,paletteChoice;
readonly PathField destination;readonly SetupButton browse;readonly CheckBox desktop;
readonly PremiereSelection premiereVersions;
readonly List<Panel> pages=new List<Panel>();
readonly List<Label> steps=new List<Label>();
readonly List<SetupButton> languageCards=new List<SetupButton>();
/// <summary>
/// Fires about every 15 ms, but the animation length comes from animationClock, so a slow timer
/// only drops frames and does not stretch the 240 ms fade.
/// </summary>
readonly Timer transition=new Timer{Interval=15};
readonly StageFrame stageFrame=new StageFrame();
readonly System.Diagnostics.Stopwatch animationClock=new System.Diagnostics.Stopwatch();
readonly string buildId=ReadBuildId();

[DllImport("user32.dll")]static extern bool ReleaseCapture();
[DllImport("user32.dll")]static extern IntPtr SendMessage(IntPtr handle,int message,int wParam,int lParam);
[DllImport("user32.dll")]static extern bool SystemParametersInfo(uint action,uint parameter,out bool value,uint flags);

/// <summary>
/// Reads the embedded JSON build info and returns "development" when the resource is absent or has
/// no build_id key; Convert.ToString also accepts non-string values.
/// </summary>
static string ReadBuildId()
{
using(Stream stream=System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RalroNia.BuildInfo"))
{
if(stream==null)return "development";
using(StreamReader reader=new StreamReader(stream))
{
Dictionary<string,object> info=new JavaScriptSerializer().Deserialize<Dictionary<string,object>>(reader.ReadToEnd());
return info.ContainsKey("build_id")?Convert.ToString(info["build_id"]):"development";
}
}
}

/// <summary>
/// Because &amp;&amp; binds tighter than ||, the environment variable alone is enough; otherwise
/// motion is reduced only when the system query succeeds and reports the setting off. The value is
/// re-read on every access.
/// </summary>
internal bool ReducedMotion{get{bool enabled;return Environment.GetEnvironmentVariable("RALRONIA_REDUCED_MOTION")=="1"||SystemParametersInfo(0x1042,0,out enabled,0)&&!enabled;}}

static string T(string value){return InstallerText.T(value);}

/// <summary>
/// Controls are placed at fixed coordinates on a 900 by 700 design. Translate, ApplyTheme and
/// ShowPage run last because RefreshPage touches almost every field assigned here.
/// </summary>
public SetupForm(bool uninstallMode,string path,bool previewMode,bool manageConnectors=false)
{
remove=uninstallMode;preview=previewMode;connectorsOnly=manageConnectors;
// When an installation is found, its own folder replaces the path that was passed in.
existing=Maintenance.Detect(path);target=existing.Found?existing.Target:path;
ClientSize=new Size(900,700);
FormBorderStyle=FormBorderStyle.None;
StartPosition=FormStartPosition.CenterScreen;
AutoScaleMode=AutoScaleMode.Dpi;Font=SetupFonts.At(10,false);
DoubleBuffered=true;MaximizeBox=false;KeyPreview=true;
// Any key switches the form into keyboard mode and cuts short a running crossfade.
KeyDown+=delegate{keyboardNavigation=true;StopTransition();};
// The rounded clipping region depends on the size, so it is rebuilt on every resize.
SizeChanged+=delegate{RoundWindow();};
// If the icon cannot be extracted, the form keeps its default icon.
try{Icon=Icon.ExtractAssociatedIcon(Application.ExecutablePath);}catch{}
Text="RalroNia Setup";
// The Label helper stores the source text in Tag for retranslation; a null Tag opts a label out,
// as here for the product name.
Label brand=Label("RalroNia",76,24,240,38,22,true);brand.Tag=null;
versionText=Label("1.0 · Preview",36,67,270,20,9);versionText.Tag=null;
brand.MouseDown+=Drag;versionText.MouseDown+=Drag;MouseDown+=Drag;
SetupButton close=Button("×",864,2,34,28,false,true);
close.AccessibleName=T("Close");
close.Click+=delegate{Close();};
SetupButton minimize=Button("−",828,2,34,28,false,true);
minimize.AccessibleName=T("Minimize");
minimize.Click+=delegate{WindowState=FormWindowState.Minimized;};
language=new ThemeComboBox{Location=new Point(518,38),Size=new Size(162,30),DropDownStyle=ComboBoxStyle.DropDownList,AccessibleName="Language"};
language.Items.AddRange(new object[]{"English","Português","Español"});
// Index order 0 English, 1 Portuguese, 2 Spanish must match the handler that writes the Appearance
// flags back.
language.SelectedIndex=Appearance.Portuguese?1:Appearance.Spanish?2:0;
Controls.Add(language);
appearance=Button("Appearance",700,35,152,36,false,true);
appearancePanel=new SetupCard{Location=new Point(462,82),Size=new Size(390,108),Visible=false};
Controls.Add(appearancePanel);
Label("Theme",16,10,90,22,9,false,appearancePanel);
theme=new ThemeComboBox{Location=new Point(112,8),Size=new Size(260,30),DropDownStyle=ComboBoxStyle.DropDownList,AccessibleName="Theme"};
theme.Items.AddRange(new object[]{"Dark","Light"});
theme.SelectedIndex=Appearance.Light?1:0;
appearancePanel.Controls.Add(theme);
Label("Palette",16,57,90,22,9,false,appearancePanel);
paletteChoice=new ThemeComboBox{Location=new Point(112,52),Size=new Size(260,30),DropDownStyle=ComboBoxStyle.DropDownList,OriginalPalettes=true,AccessibleName="Palette"};
paletteChoice.Items.AddRange(new object[]{"Decanter · Original","Decibel · Original"});
// Index 1 stands for the "mineral" palette and anything else for "warm", matching the change
// handler below.
paletteChoice.SelectedIndex=Appearance.Palette=="mineral"?1:0;
appearancePanel.Controls.Add(paletteChoice);
appearance.Click+=delegate{appearancePanel.Visible=!appearancePanel.Visible;appearancePanel.BringToFront();};
string[] step={"Prepare","Premiere","Included","Finish"};
// Markers sit 202 px apart, so the third starts at x = 64 + 2·202 = 468. Their Tag is cleared
// because RefreshPage rebuilds the numbered text itself.
for(int i=0;i<step.Length;i++){Label marker=Label((i+1)+"  "+T(step[i]),64+i*202,117,172,30,10,true);marker.Tag=null;steps.Add(marker);}
title=Label("",48,171,804,48,29,true);title.Tag=null;
subtitle=Label("",48,226,804,50,11);subtitle.Tag=null;subtitle.Name="muted";
content=new Panel{Location=new Point(48,288),Size=new Size(804,266)};
Controls.Add(content);
// All six cards fill the same panel; ShowPage keeps exactly one visible.
for(int i=0;i<6;i++){SetupCard card=new SetupCard{Dock=DockStyle.Fill,Visible=false};pages.Add(card);content.Controls.Add(card);}
Label(existing.Found?"INSTALLED":"INSTALL LOCATION",24,19,352,22,9,false,pages[0]);
if(existing.Found)
{
// Only the literal "Unknown" keeps a Tag, so it is translated while real version numbers are left
// as they are.
Label(existing.Version,24,48,352,42,25,true,pages[0]).Tag=existing.Version=="Unknown"?"Unknown":null;
Label("THIS PACKAGE",416,19,350,22,9,false,pages[0]);
Label(Maintenance.IncomingVersion,416,48,350,42,25,true,pages[0]).Tag=null;
}
// For an existing installation the path is read-only and moved below the version figures, and
// Browse is hidden.
destination=new PathField{Text=target,Location=new Point(24,existing.Found?119:57),Size=new Size(existing.Found?756:600,36),ReadOnly=existing.Found};
destination.AccessibleName=T("Install location");
pages[0].Controls.Add(destination);
browse=Button("Browse…",640,57,140,36,false,false,pages[0]);browse.Visible=!existing.Found;
browse.Click+=delegate
{
using(FolderBrowserDialog dialog=new FolderBrowserDialog{Description=T("Choose the RalroNia installation folder."),SelectedPath=destination.Text})
{if(dialog.ShowDialog(this)==DialogResult.OK)destination.Text=dialog.SelectedPath;}
};
// On by default for new installs; for existing ones it reflects whether the shortcut file already
// exists.
desktop=new CheckBox{Text="Create a desktop shortcut",Tag="Create a desktop shortcut",Checked=!existing.Found||File.Exists(Engine.DesktopShortcut),Location=new Point(24,existing.Found?168:116),Size=new Size(744,28),FlatStyle=FlatStyle.Flat};
pages[0].Controls.Add(desktop);
// Shown only when the installation can be updated. reinstallMode changes the captions from
// "Update" to "Reinstall" and jumps straight to the Premiere page.
reinstall=Button("Reinstall",24,209,170,36,false,false,pages[0]);reinstall.Visible=existing.Found&&existing.CanUpdate;
reinstall.Click+=delegate{remove=false;reinstallMode=true;ShowPage(1);};
uninstall=Button("Uninstall",210,209,170,36,false,true,pages[0]);uninstall.Visible=existing.Found&&!remove;
// After confirmation this switches the wizard into removal and goes directly to the summary page.
uninstall.Click+=delegate{if(Confirm("Remove RalroNia? Your license, trial, preferences and library will be kept.")){remove=true;ShowPage(2);}};
if(!existing.Found)Label("RalroNia, MelleNex and Nowload. Everything stays on your PC.",24,168,744,57,12,false,pages[0]);
premiereVersions=new PremiereSelection{Location=new Point(30,12)};
pages[1].Controls.Add(premiereVersions);
foreach(Control child in premiereVersions.Controls)child.Font=SetupFonts.At(child.Font.Size,child.Font.Bold);
premiereVersions.RemoveSelected.Click+=RemoveSelectedConnectors;
// For existing installations, preselects versions based on the connector state found under the
// Premiere roots.
if(existing.Found)premiereVersions.SelectVersions(Maintenance.ConnectorVersions(premiereVersions.Selected,premiereVersions.Versions,PremiereConnectors.Roots(premiereVersions.Versions)));
string[] names={"RalroNia","MelleNex","Nowload"};
string[] descriptions={"Review pauses and apply cuts to your Premiere sequence.","Find your files and send them to the Premiere timeline.","Download MP3 or MP4 from a link, ready for editing."};
for(int i=0;i<3;i++)
{
SetupCard card=new SetupCard{Location=new Point(12+i*260,10),Size=new Size(256,198)};
pages[2].Controls.Add(card);
// "0"+(i+1) yields the labels 01, 02 and 03.
Label number=Label("0"+(i+1),20,16,212,24,10,true,card);number.Tag=null;number.Name="muted";
Label(names[i],20,51,212,34,19,true,card).Tag=null;
Label(descriptions[i],20,100,212,78,11,false,card);
}
Label("License, trial, preferences, palettes and download history are preserved.",24,222,744,32,10,false,pages[2]);
status=Label("",24,34,756,64,19,true,pages[3]);status.Tag=null;
detail=Label("",24,148,756,84,11,false,pages[3]);detail.Tag=null;
bar=new SetupProgress{Location=new Point(24,114),Size=new Size(756,12)};
pages[3].Controls.Add(bar);
Label("✓",24,24,54,52,28,true,pages[4]).Tag=null;
Label("Ready for your next edit.",92,28,660,43,21,true,pages[4]);
Label("Premiere: Window → Extensions → RalroNia Connector",24,80,756,32,11,false,pages[4]);
Label("Your projects and personal data have been kept.",24,166,756,49,11,false,pages[4]);
Label build=Label("Build "+buildId,24,238,756,20,9,false,pages[4]);build.Tag=null;build.Name="muted";
string[] languages={"English","Português","Español"};
for(int i=0;i<3;i++)
{
// A fresh copy each iteration, because a `for` variable is shared by all closures and every card
// would otherwise see 3.
int choice=i;
SetupButton card=Button(languages[i],16+i*260,42,252,150,false,false,pages[5]);
card.Font=SetupFonts.At(17,true);card.Tag=null;card.AccessibleName=languages[i];
// Setting SelectedIndex fires the language handler, which retranslates; RefreshPage then moves the
// highlight to this card.
card.Click+=delegate{language.SelectedIndex=choice;RefreshPage();};
languageCards.Add(card);
}
Label("You can change this later in the app.",24,214,756,30,11,false,pages[5]);
back=Button("Back",48,612,154,46,false,true);back.Click+=Back;
// Being the AcceptButton makes Enter trigger Next.
action=Button("Continue",622,612,230,46,true,false);action.Click+=Next;AcceptButton=action;
Label offline=Label("Offline setup · Windows x64",48,574,804,23,9);offline.Name="muted";
language.SelectedIndexChanged+=delegate{Appearance.Portuguese=language.SelectedIndex==1;Appearance.Spanish=language.SelectedIndex==2;Translate();};
theme.SelectedIndexChanged+=delegate{Appearance.Light=theme.SelectedIndex==1;ApplyTheme();};
paletteChoice.SelectedIndexChanged+=delegate{Appearance.Palette=paletteChoice.SelectedIndex==1?"mineral":"warm";ApplyTheme();};
stageFrame.SetBounds(36,160,828,402);stageFrame.Visible=false;Controls.Add(stageFrame);
// Cubic ease-out of elapsed time over 240 ms. At 120 ms, progress is 0.5 and the frame value is 1
// - 0.5³ = 0.875, so most of the fade happens early.
transition.Tick+=delegate
{
if(ReducedMotion||!Visible){StopTransition();return;}
double progress=Math.Min(1,animationClock.Elapsed.TotalMilliseconds/240);
stageFrame.Progress=(float)(1-Math.Pow(1-progress,3));
stageFrame.Invalidate();
if(progress>=1)StopTransition();
};
// Closing during an operation is refused and turned into a cancel request.
FormClosing+=delegate(object sender,FormClosingEventArgs e){if(busy){e.Cancel=true;CancelOperation();}};
// The wizard always opens on the language picker.
Translate();ApplyTheme();RoundWindow();ShowPage(5);
}

/// <summary>
/// Clips the window to a rectangle with 24 px rounded corners and disposes the previous region only
/// after the new one is set.
/// </summary>
void RoundWindow()
{
using(System.Drawing.Drawing2D.GraphicsPath path=SetupButton.Rounded(new System.Drawing.RectangleF(0,0,Width,Height),24))
{
Region old=Region;
Region=new Region(path);
if(old!=null)old.Dispose();
}
}

/// <summary>
/// s is the smaller ratio of the working area, less a 16 px margin, to the window size, capped at
/// 1. For a 900 by 700 window and a 684 px tall area, s = 668/700 ≈ 0.954, so the client area
/// becomes about 858 by 668.
/// </summary>
internal void FitWorkingArea(System.Drawing.Rectangle area)
{
if(fittingWindow||Width<1||Height<1)return;
float s=Math.Min(1,Math.Min((area.Width-16f)/Width,(area.Height-16f)/Height));
if(s<=0)return;
// When the window already fits, it is only recentred if its bounds fall outside the area.
if(s>=1)
{
if(!area.Contains(Bounds))Location=new System.Drawing.Point(area.Left+(area.Width-Width)/2,area.Top+(area.Height-Height)/2);
return;
}
fittingWindow=true;
try
{
StopTransition();
// Computed before Scale because Scale itself changes ClientSize.
System.Drawing.Size size=new System.Drawing.Size((int)(ClientSize.Width*s),(int)(ClientSize.Height*s));
Scale(new System.Drawing.SizeF(s,s));ClientSize=size;
Location=new System.Drawing.Point(area.Left+(area.Width-Width)/2,area.Top+(area.Height-Height)/2);
}
finally{fittingWindow=false;}
}

protected override void OnShown(EventArgs e)
{
base.OnShown(e);
// Fits once to the screen that holds the form, after it first appears.
FitWorkingArea(Screen.FromControl(this).WorkingArea);
}
/// <summary>
/// Lets a left press on the background or brand labels drag the window, since it has no title bar.
/// </summary>
void Drag(object sender,MouseEventArgs e){if(e.Button==MouseButtons.Left){ReleaseCapture();SendMessage(Handle,0xA1,2,0);}}
Label Label(string text,int x,int y,int w,int h,float size,bool bold=false,Control parent=null)
{Label l=new Label();l.Text=text;l.Tag=text;l.Location=new Point(x,y);l.Size=new Size(w,h);l.Font=SetupFonts.At(size,bold);l.AutoEllipsis=true;l.UseCompatibleTextRendering=true;(parent??this).Controls.Add(l);return l;}
/// <summary>
/// A mouse press leaves keyboard mode so crossfades resume.
/// </summary>
SetupButton Button(string text,int x,int y,int w,int h,bool primary=false,bool quiet=false,Control parent=null)
{SetupButton b=new SetupButton();b.Text=text;b.Tag=text;b.Location=new Point(x,y);b.Size=new Size(w,h);b.Primary=primary;b.Quiet=quiet;b.MouseDown+=delegate{keyboardNavigation=false;};(parent??this).Controls.Add(b);return b;}

/// <summary>
/// Recurses depth-first through every control. Combo boxes are skipped because their Text is the
/// selected item, not a caption.
/// </summary>
void TranslateChildren(Control parent)
{
foreach(Control child in parent.Controls)
{
if(child.Tag is string&&!(child is System.Windows.Forms.ComboBox))child.Text=T((string)child.Tag);
TranslateChildren(child);
}
}

/// <summary>
/// Only the theme items are rebuilt; the language and palette entries stay in their own wording.
/// </summary>
void Translate()
{
Text=T("RalroNia Setup")??"";
TranslateChildren(this);
int selectedTheme=theme.SelectedIndex;
theme.Items[0]=T("Dark");theme.Items[1]=T("Light");
// Restores the selection after the item strings are replaced so the chosen theme stays selected.
theme.SelectedIndex=selectedTheme;
premiereVersions.Translate();
language.AccessibleName=T("Language");theme.AccessibleName=T("Theme");
paletteChoice.AccessibleName=T("Palette");destination.AccessibleName=T("Install location");
RefreshPage();
}

/// <summary>
/// Direct children of the form and the content panel get the plain background; nested controls get
/// the background mixed with the primary colour. Path fields and theme combos take a FieldPalette
/// and are not recursed into.
/// </summary>
void ApplyColors(Control parent)
{
foreach(Control child in parent.Controls)
{
child.ForeColor=Appearance.C(child.Name=="muted"?"muted":"text");
child.BackColor=child.Parent==this||child==content?Appearance.C("bg"):Appearance.Mix(Appearance.C("bg"),Appearance.C("primary"),96);
if(child is PathField)((PathField)child).ApplyPalette(new FieldPalette(Appearance.Light));
else if(child is ThemeComboBox)((ThemeComboBox)child).ApplyPalette(new FieldPalette(Appearance.Light));
else
{
if(child is Button)
{
Button button=(Button)child;
// Only plain Buttons receive flat-style colours here; SetupButton instances are left as they are.
if(!(button is SetupButton)){button.FlatAppearance.BorderColor=Appearance.C("control-line");button.FlatAppearance.MouseOverBackColor=Appearance.C("surface");}
}
ApplyColors(child);
}
child.Invalidate();
}
}

void ApplyTheme()
{
BackColor=Appearance.C("bg");ForeColor=Appearance.C("text");
ApplyColors(this);bar.Invalidate();appearancePanel.BackColor=Appearance.C("panel");premiereVersions.RefreshText();RefreshPage();Invalidate();
}

/// <summary>
/// Renders the whole client area, then returns a crop of the stage rectangle. The caller owns the
/// crop, and StageFrame disposes it in ClearFrames.
/// </summary>
Bitmap CaptureStage()
{
Bitmap image=new Bitmap(ClientSize.Width,ClientSize.Height);
try{DrawToBitmap(image,ClientRectangle);return image.Clone(stageFrame.Bounds,System.Drawing.Imaging.PixelFormat.Format32bppArgb);}
finally{image.Dispose();}
}

void StopTransition()
{
transition.Stop();animationClock.Reset();stageFrame.ClearFrames();
}

/// <summary>
/// StopTransition runs first so a leftover overlay is hidden and cannot appear in the captured
/// image.
/// </summary>
void ShowPage(int value)
{
StopTransition();
// A before image is captured only when the form is visible, motion is allowed and the user is not
// navigating by keyboard.
Bitmap old=Visible&&!ReducedMotion&&!keyboardNavigation?CaptureStage():null;
page=value;
foreach(Panel panel in pages)panel.Visible=false;
pages[page].Visible=true;pages[page].BringToFront();appearancePanel.Visible=false;RefreshPage();
if(old!=null)
{
// The after image is captured once the new page is showing. Progress 0 starts on the old image,
// and the timer fades it to the new one.
stageFrame.Before=old;stageFrame.After=CaptureStage();stageFrame.Progress=0;stageFrame.Visible=true;stageFrame.BringToFront();animationClock.Restart();transition.Start();
}
}

void RefreshPage()
{
// The language page hides the step strip, the language box and the Appearance button.
foreach(Label marker in steps)
marker.Visible=!(page==5);
language.Visible=!(page==5);appearance.Visible=!(page==5);
foreach(SetupButton card in languageCards){card.Primary=languageCards.IndexOf(card)==language.SelectedIndex;card.Invalidate();}
if(page==5)
{
title.Text=T("Make yourself at home.");subtitle.Text=T("Choose your language. We will get everything ready together.");
back.Text=T("Cancel");back.Enabled=true;action.Text=T("Continue");action.Enabled=true;versionText.Text=Maintenance.IncomingVersion+" · Windows x64";Invalidate();return;
}
// On a failed run, page 3 shows the same messages Run's catch block wrote, so the failure survives
// a later refresh.
if(failed&&page==3)
{
title.Text=T(lastFailure is OperationCanceledException?"Setup cancelled.":"Setup could not finish.");
subtitle.Text=T("Read the details below before trying again.");
status.Text=T(lastFailure is OperationCanceledException?"Your previous installation has been restored.":(lastFailure is AggregateException?"Recovery needs attention. Your backup copies have been kept.":"No changes were committed. Check the recovery log."));
detail.Text=T(lastFailure.Message);action.Text=T("Open installation log");return;
}
string h,m;
// For example, when a newer version is installed, page 0 shows the no-downgrade text, and the
// enable rule below keeps Continue disabled unless removing.
if(page==0){h=remove?"Uninstall RalroNia":existing.Found?"RalroNia is already here.":"Your next edit starts here.";m=remove?"Your personal data stays on this PC.":existing.Newer?"A newer version is installed. This package cannot downgrade it.":existing.SameOrNewer?"You already have this version. You can reinstall it safely.":existing.Found?"Update the app and connectors while keeping your setup.":"Install the app and connect it to your Premiere versions.";}
else if(page==1){h="Connect your Premiere.";m="Detected versions are selected. You can choose others or locate a custom folder.";}
else if(page==2){h=remove?"Ready to remove RalroNia?":"Your editing tools.";m=remove?"The app and its connectors will be removed. Your personal data will be kept.":"RalroNia, MelleNex and Nowload, with your selected Premiere connectors.";}
else if(page==3){h=cancelled?"Restoring your setup…":remove?"Removing RalroNia…":"Making everything ready…";m="Keep this window open until setup finishes.";}
else{h=remove?"RalroNia has been removed.":"You are ready to edit.";m=remove?"Your personal data has been kept.":"RalroNia and the selected Premiere connectors are installed.";}
title.Text=T(h);subtitle.Text=T(m);
string[] step={"Prepare","Premiere","Included","Finish"};
// Math.Min(page,3) makes both the progress and finish pages highlight the fourth marker.
for(int i=0;i<steps.Count;i++)
{bool current=Math.Min(page,3)==i;steps[i].Text=(i+1)+"  "+T(step[i]);steps[i].ForeColor=Appearance.C(current?"primary-ink":"muted");steps[i].BackColor=current?Appearance.Mix(Appearance.C("bg"),Appearance.C("primary"),85):Appearance.C("bg");}
// For an updatable installation, page 2 reads "Update", or "Reinstall" once the Reinstall button
// has set reinstallMode. A fresh install reads "Install RalroNia".
action.Text=T(done?(remove||connectorsOnly?"Close":"Open RalroNia"):page==0?(remove?"Uninstall":existing.CanUpdate&&!reinstallMode?"Update":existing.Found?"Reinstall":"Continue"):page==2?(remove?"Uninstall":connectorsOnly?"Install selected connectors":existing.CanUpdate&&!reinstallMode?"Update":existing.Found?"Reinstall":"Install RalroNia"):"Continue");
action.Tag=null;action.Enabled=!busy&&!preview&&(!existing.Newer||remove);
// Back is disabled only while a requested cancellation is still running.
back.Text=T(busy?"Cancel":done?"Close":page==0?"Cancel":"Back");back.Tag=null;back.Enabled=!cancelled||!busy;desktop.Enabled=!busy;reinstall.Enabled=!busy;uninstall.Enabled=!busy;
versionText.Text=Maintenance.IncomingVersion+" · Windows x64";Invalidate();
}

bool Confirm(string message){return MessageBox.Show(this,T(message),"RalroNia",MessageBoxButtons.OKCancel,MessageBoxIcon.Information)==DialogResult.OK;}

/// <summary>
/// Back cancels during a run and closes on the finish, first or language page. After a failure, it
/// reverses the handler swap made in Run's finally block.
/// </summary>
void Back(object sender,EventArgs e)
{
if(busy){CancelOperation();return;}
if(done||page==0||page==5){Close();return;}
if(failed){failed=false;action.Click-=ErrorLog;action.Click+=Next;}
ShowPage(page-1);
}

/// <summary>
/// Asks only once per run; the flag is then read by the background work, which does the rollback
/// itself.
/// </summary>
void CancelOperation()
{
if(cancelled||!Confirm("Cancel setup and restore the previous installation?"))return;
cancelled=true;detail.Text=T("Cancelling safely. If a Windows component is installing, wait for it to finish.");RefreshPage();
}

void Next(object sender,EventArgs e)
{
if(busy)return;
// Connector-only mode skips the location page.
if(page==5){ShowPage(connectorsOnly?1:0);return;}
// Once finished, launches the installed executable from the target folder, except after removal or
// connector-only work.
if(done){if(!remove&&!connectorsOnly)System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Path.Combine(target,"RalroNia.exe")){WorkingDirectory=target,UseShellExecute=true});Close();return;}
if(page==0&&!remove)
{
try
{
// A validation exception marks the field invalid and shows its message without leaving the page.
target=Engine.ValidateTarget(destination.Text);destination.Invalid=false;
ExistingInstallation current=Maintenance.Detect(target);
// A new install aimed at a folder that already holds an installation is stopped here.
if(current.Found&&!existing.Found){MessageBox.Show(this,T("RalroNia was found in this folder. Reopen setup to update it safely."),"RalroNia");return;}
}
catch(Exception ex){destination.Invalid=true;MessageBox.Show(this,T(ex.Message),"RalroNia");return;}
}
if(page==1&&premiereVersions.Selected.Length==0){MessageBox.Show(this,T("Select at least one Premiere version."),"RalroNia");return;}
// Work starts from the summary page, or straight from page 0 when the form opened in uninstall
// mode.
if(page==2||(remove&&page==0)){Run(sender,e);return;}
ShowPage(page+1);
}

/// <summary>
/// Called from the background task; BeginInvoke reposts the call to the UI thread. Values are
/// clamped, so 130 shows as 100.
/// </summary>
void Progress(int amount,string message)
{
if(InvokeRequired){BeginInvoke(new Action<int,string>(Progress),amount,message);return;}
bar.Value=Math.Max(0,Math.Min(100,amount));status.Text=T(message);detail.Text=(cancelled?T("Cancelling safely. If a Windows component is installing, wait for it to finish."):amount+"% · "+T("Your personal data is kept."));
}

/// <summary>
/// This async void handler catches every exception itself, so failures reach the failure page
/// instead of escaping to the message loop.
/// </summary>
async void Run(object sender,EventArgs e)
{
try
{
if(Maintenance.Running(target))
{if(!Confirm("RalroNia is open. Save your work. Setup will close it before continuing."))return;Maintenance.CloseRunning(target);}
// busy is set only after these checks; an exception thrown by them still lands in the catch below.
Engine.EnsureClosed();if(connectorsOnly&&!Engine.Owned(target))throw new IOException("Choose an existing RalroNia installation to manage its connectors.");busy=true;cancelled=false;ShowPage(3);language.Enabled=theme.Enabled=paletteChoice.Enabled=appearance.Enabled=false;
// Control values are read on the UI thread before Task.Run. The backup folder is unique per run: a
// UTC timestamp plus six hex characters of a GUID.
bool shortcut=desktop.Checked;PremiereVersion[] selected=premiereVersions.Selected;PremiereVersion[] all=premiereVersions.Versions;string[] roots=PremiereConnectors.Roots(all);string backup=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"RalroNia","ConnectorBackups",DateTime.UtcNow.ToString("yyyyMMdd-HHmmss")+"-"+Guid.NewGuid().ToString("N").Substring(0,6));
// Three branches: uninstall, connector-only apply (which throws if any result lacks success), or a
// full install from the embedded payload, whose stream is disposed when Install returns.
List<Dictionary<string,object>> results=await System.Threading.Tasks.Task.Run(delegate{if(remove)return Maintenance.Uninstall(target,Progress,true,all,roots,backup,delegate{return cancelled;});if(connectorsOnly){List<Dictionary<string,object>> linked=PremiereConnectors.Apply(Path.Combine(target,"_internal","connector-versions"),selected,roots,backup,false);if(linked.Any(delegate(Dictionary<string,object> x){return !(bool)x["success"];}))throw new IOException("Some connectors could not be installed");return linked;}using(System.IO.Stream payload=Program.Payload())return Maintenance.Install(payload,target,shortcut,Progress,true,selected,all,roots,backup,delegate{return cancelled;});});
premiereVersions.ShowResults(results);done=true;ShowPage(4);
// A log that cannot be saved is reported, but the run still counts as finished.
try{installationLog=PremiereConnectors.Log(results,backup,remove?"uninstall":existing.Found?"update":"install");}
catch(Exception ex){MessageBox.Show(this,T("Setup finished, but its log could not be saved.")+"\n"+ex.Message,"RalroNia",MessageBoxButtons.OK,MessageBoxIcon.Information);}
// The label is found by its source text in Tag, which stays untranslated.
foreach(Control child in pages[4].Controls)if(child.Tag as string=="Your projects and personal data have been kept.")child.Visible=false;
// One line per result, 21 px apart from y = 120, so the third sits at 162. Each result must carry
// "premiere" and "result" entries.
for(int i=0;i<results.Count;i++){Dictionary<string,object> v=results[i];Label line=Label("Premiere Pro "+v["premiere"]+" · "+T((string)v["result"]),24,120+i*21,420,21,10,false,pages[4]);line.Tag=null;}
SetupButton log=Button("Open installation log",450,194,330,36,false,true,pages[4]);log.Text=T("Open installation log");log.Click+=delegate{OpenLog();};
// After removal, every label except the build line is hidden, including the result lines just
// added, and a single message replaces them.
if(remove)foreach(Control child in pages[4].Controls)if(child is Label&&!child.Text.StartsWith("Build "))child.Visible=false;
if(remove)Label(T("Your license, trial, preferences and library remain on this PC."),24,42,756,100,16,true,pages[4]);
// Reapplies colours so the controls created above match the current theme.
ApplyTheme();
}
catch(Exception error)
{
// The full exception text goes to a timestamped file in the temp folder, which then serves as the
// installation log.
failed=true;lastFailure=error;ShowPage(3);installationLog=Path.Combine(Path.GetTempPath(),"RalroNia-Setup-"+DateTime.UtcNow.ToString("yyyyMMdd-HHmmss")+"-error.txt");File.WriteAllText(installationLog,error.ToString());
// An AggregateException overrides the status line with the recovery warning.
title.Text=T(error is OperationCanceledException?"Setup cancelled.":"Setup could not finish.");subtitle.Text=T("Read the details below before trying again.");status.Text=T(error is OperationCanceledException?"Your previous installation has been restored.":"No changes were committed. Check the recovery log.");if(error is AggregateException)status.Text=T("Recovery needs attention. Your backup copies have been kept.");detail.Text=T(error.Message);back.Text=T("Back");action.Text=T("Open installation log");
MessageBox.Show(this,T(error.Message)+"\n\n"+T("Details: ")+installationLog,"RalroNia",MessageBoxButtons.OK,MessageBoxIcon.Information);
}
finally
{
// On failure, page 3 stays with the action button rewired from Next to ErrorLog; Back undoes this.
busy=false;cancelled=false;language.Enabled=theme.Enabled=paletteChoice.Enabled=appearance.Enabled=true;if(!failed)RefreshPage();action.Enabled=!preview;back.Enabled=true;if(!done&&page==3){action.Text=T("Open installation log");action.Click-=Next;action.Click+=ErrorLog;back.Text=T("Back");}
}
}

void ErrorLog(object sender,EventArgs e){OpenLog();}
void OpenLog(){if(installationLog!=null)System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(installationLog){UseShellExecute=true});}

async void RemoveSelectedConnectors(object sender,EventArgs e)
{
// After one removal pass, the same button opens the log, detected by its caption.
if(premiereVersions.RemoveSelected.Text==T("Open installation log")){OpenLog();return;}
try
{
if(preview||premiereVersions.Selected.Length==0)return;
if(!Confirm("Remove only the selected connectors? RalroNia and your projects will be kept."))return;
// The backup folder here is named by a GUID only.
Engine.EnsureClosed();busy=true;premiereVersions.Enabled=action.Enabled=back.Enabled=false;PremiereVersion[] selected=premiereVersions.Selected;string[] roots=PremiereConnectors.Roots(premiereVersions.Versions);string backup=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"RalroNia","ConnectorBackups",Guid.NewGuid().ToString("N"));
List<Dictionary<string,object>> results=await System.Threading.Tasks.Task.Run(delegate{return PremiereConnectors.Apply("",selected,roots,backup,true);});
installationLog=PremiereConnectors.Log(results,backup,"remove-selected");
premiereVersions.ShowResults(results);premiereVersions.RemoveSelected.Text=T("Open installation log");
}
catch(Exception error){MessageBox.Show(this,T(error.Message),"RalroNia",MessageBoxButtons.OK,MessageBoxIcon.Information);}
finally{busy=false;premiereVersions.Enabled=back.Enabled=true;RefreshPage();}
}

/// <summary>
/// Overlay that crossfades two stage images, sliding them 10 px in opposite directions.
/// </summary>
sealed class StageFrame:Control
{
internal Bitmap Before;internal Bitmap After;internal float Progress;
internal StageFrame()
{
SetStyle(ControlStyles.UserPaint|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer,true);TabStop=false;
}
internal void ClearFrames()
{
if(Before!=null)Before.Dispose();if(After!=null)After.Dispose();Before=After=null;Visible=false;
}
/// <summary>
/// Matrix33 scales the alpha channel, so the bitmap is drawn at the given opacity, stretched to the
/// control and shifted by x.
/// </summary>
void Draw(Graphics graphics,Bitmap bitmap,float alpha,int x)
{
if(bitmap==null||alpha<=0)return;
using(System.Drawing.Imaging.ImageAttributes attributes=new System.Drawing.Imaging.ImageAttributes())
{System.Drawing.Imaging.ColorMatrix matrix=new System.Drawing.Imaging.ColorMatrix();matrix.Matrix33=alpha;attributes.SetColorMatrix(matrix);
graphics.DrawImage(bitmap,new Rectangle(x,0,Width,Height),0,0,bitmap.Width,bitmap.Height,GraphicsUnit.Pixel,attributes);
}
}
protected override void OnPaint(PaintEventArgs e)
{
e.Graphics.Clear(Appearance.C("bg"));
// At Progress 0.5 both images are half transparent, the old one shifted 5 px left and the new one
// 5 px right.
Draw(e.Graphics,Before,1-Progress,(int)(-10*Progress));
Draw(e.Graphics,After,Progress,(int)(10*(1-Progress)));
}
}

protected override void OnPaint(PaintEventArgs e)
{
base.OnPaint(e);e.Graphics.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
// The brand mark is drawn in 900-wide design units scaled by the current width, so it follows
// FitWorkingArea's scaling.
System.Drawing.Drawing2D.GraphicsState state=e.Graphics.Save();float ratio=ClientSize.Width/900f;e.Graphics.ScaleTransform(ratio,ratio);
using(SolidBrush brand=new SolidBrush(Appearance.C("orange")))
{e.Graphics.FillRectangle(brand,36,31,9,25);e.Graphics.FillPolygon(brand,new Point[]{new Point(50,31),new Point(64,31),new Point(50,56)});}
e.Graphics.Restore(state);
if(page!=5)
{
// Label height against its design height of 30 gives the scale for the highlight pill behind the
// active step.
Label active=steps[Math.Min(page,3)];float scale=active.Height/30f;
using(System.Drawing.Drawing2D.GraphicsPath path=SetupButton.Rounded(new RectangleF(active.Left-16*scale,active.Top-4*scale,active.Width+22*scale,active.Height+8*scale),19*scale))
using(SolidBrush highlight=new SolidBrush(Appearance.Mix(Appearance.C("bg"),Appearance.C("primary"),85))){e.Graphics.FillPath(highlight,path);}
}
}
/// <summary>
/// Stops the timer and frees any crossfade bitmaps before the form is disposed.
/// </summary>
protected override void Dispose(bool disposing){if(disposing){StopTransition();transition.Dispose();}base.Dispose(disposing);}}
}
