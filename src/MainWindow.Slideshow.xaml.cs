/*
 * Drives the slideshow settings tab: an ordered list of bare image file names whose files sit in
 * tmpSlideshowDir, a rotated preview of the selected one, and loading and saving of the ep_SSset
 * settings. Loads run EP_SSsetting_clear and then GetSSsettingData_fromFile, which fills the
 * controls and replaces imageLists. The source is a chosen file, a dropped file, a USB stick or a
 * copy downloaded from an "EP-" portable device. Saves rebuild ep_SSset from the controls, write
 * config.json into tmpSlideshowDir and then copy, zip or upload that folder. Device uploads need
 * the delete pass first, since it sets device_upload and the folder ids.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Timers;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Threading;
using System.Runtime.InteropServices;
using System.Linq;

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Threading;

using System.IO.Compression;

using MahApps.Metro.Controls;

using Ionic.Zip;
using Ionic.Zlib;

using Microsoft.WindowsAPICodePack.Shell;

namespace epSettingApp
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Slide order as bare file names; each file lives under tmpSlideshowDir, and adding,
        /// deleting, saving and previewing all rebuild the full path from that folder.
        /// GetSSsettingData_fromFile replaces the whole collection, so the list box has to be
        /// rebound to each new instance.
        /// </summary>
        ObservableCollection<string> imageLists
        {
            get;
            set;
        }

        public ObservableCollection<TimeZoneInfo> TimeZones
        {
            get;
            set;
        }

        /// <summary>
        /// Deletes the single selected slide after confirmation: the name leaves imageLists first,
        /// then its file is removed from tmpSlideshowDir. With nothing selected the index is -1,
        /// imageLists[-1] throws, and the outer catch ends the call with no message.
        /// </summary>
        private void Btn_imageListDel()
        {
            try
            {
                int ind = EP_SSsetting_imageList.SelectedIndex;

                var del_file = imageLists[ind];

                MsgDialog msg = new MsgDialog();
                msg.Owner = this;
                msg.msgDialog.Content = Resources["str_SS_imageDelete"];

                if (msg.ShowDialog() == true)
                {
                    imageLists.Remove(del_file);
                    EP_SSsetting_imageList.ItemsSource = imageLists;
                    // The selection moves to the item above the deleted one, so deleting index 3
                    // selects 2. For index 0 the selection stays at 0, which now holds the item
                    // that followed the deleted one.
                    if (ind > 0)
                    {
                        EP_SSsetting_imageList.SelectedIndex = ind - 1;
                    }
                    else
                    {
                        EP_SSsetting_imageList.SelectedIndex = ind;
                    }

                    // A failed file delete only shows a message; the name has already left the
                    // list, so the file stays in tmpSlideshowDir without an entry.
                    try
                    {
                        File.Delete(System.IO.Path.Combine(tmpSlideshowDir, del_file));
                    }
                    catch (Exception)
                    {
                        MsgDialog2 msg2 = new MsgDialog2();
                        msg2.Owner = this;
                        msg2.msgDialog2.Content = Resources["str_SS_imageDeleteFail"];
                        msg2.ShowDialog();
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Deletes all selected slides after one confirmation. The names are copied into an array
        /// first because removing an item from imageLists also drops it from SelectedItems, which
        /// would shift the indices the loop reads. Each failed file delete shows its own message
        /// and the loop goes on with the next name. Any other exception resets the selection to the
        /// first item.
        /// </summary>
        private void Btn_imageListDel_Multi(int itemCount)
        {
            try
            {
                // Taken before any removal. Afterwards the selection is put one above it, so 4
                // becomes 3, or it stays at 0.
                int ind = EP_SSsetting_imageList.SelectedIndex;

                MsgDialog msg = new MsgDialog();
                msg.Owner = this;
                msg.msgDialog.Content = Resources["str_SS_imageDelete"];

                if (msg.ShowDialog() == true)
                {
                    var del_files = new string[itemCount];
                    for (int i = 0; i < itemCount; i++)
                    {
                        del_files[i] = EP_SSsetting_imageList.SelectedItems[i].ToString();
                    }
                    for (int i = 0; i < itemCount; i++)
                    {
                        imageLists.Remove(del_files[i]);
                        try
                        {
                            File.Delete(System.IO.Path.Combine(tmpSlideshowDir, del_files[i]));
                        }
                        catch (Exception)
                        {
                            MsgDialog2 msg2 = new MsgDialog2();
                            msg2.Owner = this;
                            msg2.msgDialog2.Content = Resources["str_SS_imageDeleteFail"];
                            msg2.ShowDialog();
                        }
                    }

                    EP_SSsetting_imageList.ItemsSource = imageLists;
                    if (ind > 0)
                    {
                        EP_SSsetting_imageList.SelectedIndex = ind - 1;
                    }
                    else
                    {
                        EP_SSsetting_imageList.SelectedIndex = ind;
                    }
                }
            }
            catch
            {
                EP_SSsetting_imageList.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// More than one selected item goes to the multi path. One item, or an empty selection,
        /// goes to the single path.
        /// </summary>
        private void Btn_imageListDel_Click(object sender, RoutedEventArgs e)
        {
            if (EP_SSsetting_imageList.SelectedItems.Count > 1)
            {
                Btn_imageListDel_Multi(EP_SSsetting_imageList.SelectedItems.Count);
            }
            else
            {
                Btn_imageListDel();
            }
        }

        /// <summary>
        /// Images are copied into tmpSlideshowDir and only their file names go into the list. PDFs with text
        /// go to mutool (PDF_Load), others to Windows' own PDF renderer.
        /// </summary>
        private async void Btn_imageListAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Multiselect = true;
                openFileDialog.Filter = "Image / PDF file (*.png;*.jpg;*.jpeg;*.bmp;*.pdf)|*.png;*.jpg;*.jpeg;*.bmp;*.pdf";
                openFileDialog.Title = "ファイルを選択 (Select file.)";
                // Files are handled one by one in the order the dialog returns them. Each PDF is
                // awaited before the next file starts, so its pages are appended in that order.
                if (openFileDialog.ShowDialog() == true)
                {
                    foreach (string fileName in openFileDialog.FileNames)
                    {
                        if (System.IO.Path.GetExtension(fileName).ToLower() == ".pdf")
                        {
                            // Image-only pages, a missing mutool.exe or a ".PDF" name give
                            // another value, and Windows' own PDF renderer is used.
                            if (PdfManager.convAutoPriorityForPDF(fileName, 1) == (int)ConvPriority.BetterImgF)
                            {
                                await PDF_Load(fileName);
                            }
                            else
                            {
                                await EP_SSsetting_ReadPDFtoImage(fileName);
                            }
                        }
                        else
                        {
                            // Only the file name is kept. Two picked files with the same name from
                            // different folders end up as one list entry, and the later copy
                            // overwrites the earlier file in tmpSlideshowDir.
                            string name = System.IO.Path.GetFileName(fileName);
                            File.Copy(fileName, tmpSlideshowDir + name, true);
                            if (!imageLists.Contains(name))
                            {
                                imageLists.Add(name);
                            }
                        }
                    }
                    // Selects the last entry, which fires ImageList_SelectionChanged and previews
                    // it. When nothing was added and the list is empty, this is -1.
                    EP_SSsetting_imageList.SelectedIndex = imageLists.Count - 1;
                }
            }
            catch
            {
                // Errors from the copies and from the awaited PDF work land here and are only
                // logged. Files handled before the error stay in the list.
                Log("Btn_imageListAdd_Click : error");
            }
        }

        /// <summary>
        /// Move raises a move change on the collection, and the selection is then set by hand so it
        /// follows the moved item. At index 0, or with nothing selected, nothing happens.
        /// </summary>
        private void Up_Click(object sender, RoutedEventArgs e)
        {
            int ind = EP_SSsetting_imageList.SelectedIndex;
            if (ind > 0)
            {
                imageLists.Move(ind, ind - 1);
                EP_SSsetting_imageList.SelectedIndex = ind - 1;
            }
        }

        /// <summary>
        /// The guard stops at the last item, and also at -1 when nothing is selected.
        /// </summary>
        private void Down_Click(object sender, RoutedEventArgs e)
        {
            int ind = EP_SSsetting_imageList.SelectedIndex;
            if (ind >= 0 && ind < imageLists.Count - 1)
            {
                imageLists.Move(ind, ind + 1);
                EP_SSsetting_imageList.SelectedIndex = ind + 1;
            }
        }

        /// <summary>
        /// Selection, rotation, aspect and orientation changes all redraw through
        /// ImageList_ImageView with the current rotation and selection.
        /// </summary>
        private void ImageList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ImageList_ImageView(EP_SSsetting_rotation.SelectedIndex, EP_SSsetting_imageList.SelectedIndex);
        }

        /// <summary>
        /// PDF_ImageView reads the rotation from EP_SSsetting_rotation itself and ends the
        /// initialisation, so the image is handed over after BeginInit. OnLoad reads the file at
        /// once and leaves it deletable; IgnoreImageCache shows a file that has since been
        /// replaced under the same name as it is now.
        /// </summary>
        private void ImageList_ImageView(int rotation, int index)
        {
            try
            {
                // A null list or a -1 selection, as after deleting the only item, clears both
                // previews.
                if (imageLists == null || index < 0)
                {
                    prev_image.Source = null;
                    prev_image_p.Source = null;
                    return;
                }

                var bmpImage = new BitmapImage();
                bmpImage.BeginInit();
                // A missing file makes the load fail at EndInit inside PDF_ImageView. Its own
                // catch swallows that, and the preview keeps the previous picture.
                bmpImage.UriSource = new Uri(System.IO.Path.Combine(tmpSlideshowDir, imageLists[index]));
                bmpImage.CacheOption = BitmapCacheOption.OnLoad;
                bmpImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                PDF_ImageView(bmpImage);
            }
            catch
            {
                Log("ImageList_ImageView : error");
            }
        }

        /// <summary>
        /// The rotation combo index, 0 to 3, is turned into an actual rotation only inside
        /// PDF_ImageView, which maps it differently for landscape and portrait.
        /// </summary>
        private void ImageRotation_selected(object sender, SelectionChangedEventArgs e)
        {
            ImageList_ImageView(EP_SSsetting_rotation.SelectedIndex, EP_SSsetting_imageList.SelectedIndex);
        }

        /// <summary>
        /// Index 0 is stored as "0" and every other index as "1" under SETTINGS/Preview_aspect in
        /// inifile. PDF_ImageView reads the combo index again to size the preview.
        /// </summary>
        private void Aspect_selected(object sender, SelectionChangedEventArgs e)
        {
            if (EP_SSsetting_aspect.SelectedIndex == 0)
            {
                WriteValueString("SETTINGS", "Preview_aspect", "0", inifile);
            }
            else
            {
                WriteValueString("SETTINGS", "Preview_aspect", "1", inifile);
            }

            ImageList_ImageView(EP_SSsetting_rotation.SelectedIndex, EP_SSsetting_imageList.SelectedIndex);
        }

        /// <summary>
        /// Index 0 shows prev_image and hides prev_image_p; any other index does the reverse, and
        /// the choice is stored as Preview_landport. The redraw sets the source of the visible
        /// image only, so the hidden one keeps its last picture.
        /// </summary>
        private void Landport_selected(object sender, SelectionChangedEventArgs e)
        {
            if (EP_SSsetting_landport.SelectedIndex == 0)
            {
                prev_image.Visibility = Visibility.Visible;
                prev_image_p.Visibility = Visibility.Collapsed;
                WriteValueString("SETTINGS", "Preview_landport", "0", inifile);
            }
            else
            {
                prev_image_p.Visibility = Visibility.Visible;
                prev_image.Visibility = Visibility.Collapsed;
                WriteValueString("SETTINGS", "Preview_landport", "1", inifile);
            }

            ImageList_ImageView(EP_SSsetting_rotation.SelectedIndex, EP_SSsetting_imageList.SelectedIndex);
        }

        /// <summary>
        /// A zip is unpacked into tmpOperationDir and its config.json is read; any other file is read as
        /// the settings themselves. The images it lists that stand beside it are copied into
        /// tmpSlideshowDir, unless it already lies there (after a download from the display).
        /// </summary>
        private bool GetSSsettingData_fromFile(string fileName)
        {
            try
            {
                // Checked first, so a missing path gets its own log entry and returns false
                // without touching any control.
                if (!File.Exists(fileName))
                {
                    Log("GetSSsettingData_fromFile(" + fileName + ") : not found");
                    return false;
                }

                // Matches ".zip" anywhere in the path, as in GetSettingsData_fromFile.
                if (fileName.Contains(".zip"))
                {
                    // The zip is tried with no password, then with the current encryptKey, and
                    // then once more with encryptKey after the EncryptControl_unzip dialog is
                    // confirmed. If that dialog is cancelled, fileName stays the zip path and goes
                    // on to Parse_SS.
                    try
                    {
                        fileName = Unzip_toFile(fileName, "") + "\\config.json";
                    }
                    catch
                    {
                        try
                        {
                            fileName = Unzip_toFile(fileName, encryptKey) + "\\config.json";
                        }
                        catch
                        {
                            var encdialog = new EncryptControl_unzip() { Owner = this };
                            if (encdialog.ShowDialog() == true)
                            {
                                fileName = Unzip_toFile(fileName, encryptKey) + "\\config.json";
                            }
                        }
                    }
                }

                // If parsing throws, the catch returns false before any control or imageLists has
                // changed, so the previous settings stay on screen.
                JsonCreator js = new JsonCreator();
                ep_SSset = js.Parse_SS(fileName);

                // GetFullPath makes the comparison work on a full path: "D:\cfg\config.json" gives
                // "D:\cfg\". A file already in tmpSlideshowDir is recognised only if
                // tmpSlideshowDir is held as a full path ending in a backslash.
                string folder = System.IO.Path.GetFullPath(System.IO.Path.GetDirectoryName(fileName) + "\\");
                if (!string.Equals(folder, tmpSlideshowDir, StringComparison.OrdinalIgnoreCase))
                {
                    foreach (string image in ep_SSset.imageList)
                    {
                        // A listed image missing beside the settings file is skipped here but
                        // still goes into imageLists, so that entry has no file in
                        // tmpSlideshowDir.
                        if (File.Exists(folder + image))
                        {
                            File.Copy(folder + image, tmpSlideshowDir + image, true);
                        }
                    }
                }

                EP_SSsetting_autoSlide.IsOn = ep_SSset.autoSlide;
                // The interval is kept in seconds; 5400 shows 1 hour and 30 minutes.
                EP_SSsetting_intervalh.SelectedIndex = ep_SSset.interval / 3600;
                // Seconds below a full minute are dropped. 5430 gives hour index 1 and minute
                // index 1830 / 60 = 30, and BtnSave2_Click turns that back into 5400, provided
                // item i of each list reads i.
                EP_SSsetting_interval.SelectedIndex = ep_SSset.interval % 3600 / 60;
                // The hours list enables the minutes, so the switch's state is applied again.
                EPsetting_autoslide_checked(this, null);

                // BtnSave2_Click's mapping read backwards: 0 to 0, 270 to 1, 90 to 2, 180 to 3.
                switch (ep_SSset.rotation)
                {
                    case 0:
                        EP_SSsetting_rotation.SelectedIndex = 0;
                        break;
                    case 270:
                        EP_SSsetting_rotation.SelectedIndex = 1;
                        break;
                    case 90:
                        EP_SSsetting_rotation.SelectedIndex = 2;
                        break;
                    case 180:
                        EP_SSsetting_rotation.SelectedIndex = 3;
                        break;
                    // An angle outside 0, 90, 180 and 270 leaves the rotation combo as it was.
                    default:
                        break;
                }
                EP_SSsetting_PowerSaveMode.IsOn = ep_SSset.sleepable;

                // A fresh collection copied from ep_SSset.imageList, so reordering or deleting in
                // the list box doesn't touch ep_SSset until a save copies the names back. Setting
                // index 0 previews the first slide.
                imageLists = new ObservableCollection<string>(ep_SSset.imageList);
                EP_SSsetting_imageList.ItemsSource = imageLists;
                EP_SSsetting_imageList.SelectedIndex = 0;

                return true;
            }
            catch
            {
                Log("GetSSsettingData_fromFile(" + fileName + ") : error");
                return false;
            }
        }

        /// <summary>
        /// Empties tmpSlideshowDir, loads the default slideshow settings and marks that no file is loaded.
        /// </summary>
        private void EP_SSsetting_clear()
        {
            try
            {
                try
                {
                    // File deletions here fail quietly, and the default load runs anyway.
                    DirectoryInfo dir = new DirectoryInfo(tmpSlideshowDir);
                    foreach (FileInfo file in dir.EnumerateFiles())
                    {
                        file.Delete();
                    }
                }
                catch { }

                // The defaults go through the same loader as any settings file, so the controls
                // and imageLists are reset. Images listed beside config_default.json are copied
                // into the just emptied tmpSlideshowDir. The result is ignored.
                GetSSsettingData_fromFile(tmpRootDir + "\\config_default.json");

                prev_image.Source = null;
                prev_image_p.Source = null;
                // EP_SSsetting_filepath is emptied here, so each caller sets it after clearing, as
                // the file, USB, device and drop paths do.
                EP_SSsetting_filepath = "";
                // Gray text marks that no file is loaded; a load sets it back to black.
                EP_SSsetting_path.Text = (string)Resources["str_noSettingFileSlide"];
                EP_SSsetting_path.Foreground = new SolidColorBrush(Colors.Gray);
            }
            catch { }
        }

        /// <summary>
        /// Opens the device picker: 0 loads from the USB stick, 1 downloads from the display and 2
        /// loads a file.
        /// </summary>
        private void BtnEP_SSsetting_get_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DeviceSelect dev_window = new DeviceSelect();
                dev_window.Owner = this;
                if (dev_window.ShowDialog() == true)
                {
                    Log("EP_SSsetting_get : " + dev_window.selected_device);
                    switch (dev_window.selected_device)
                    {
                        // An empty result means no stick was found. The clear runs only when one
                        // is present, so with no stick the current settings stay.
                        case (int)device_type.USB:
                            if (DeviceSelect.CheckUSBdevice() == "")
                            {
                                MsgDialog2 msgbox = new MsgDialog2();
                                msgbox.Owner = this;
                                msgbox.msgDialog2.Content = Resources["str_noUSB"];
                                msgbox.ShowDialog();
                            }
                            else
                            {
                                EP_SSsetting_clear();
                                EP_SSsetting_loadFromUSB("Slideshow", "config.json");
                            }
                            break;
                        case (int)device_type.epDevice:
                            // The check only looks for "EP-" in the returned text. The clear
                            // happens only after it passes.
                            if (DeviceSelect.CheckEPdevice().Contains("EP-"))
                            {
                                EP_SSsetting_clear();
                                // The download shows its own message when it fails.
                                if (EP_SSsetting_download("Slideshow", "config.json"))
                                {
                                    // On a successful download, DisplayFolderContents has set
                                    // EP_SSsetting_filepath to the local config.json under
                                    // .\tmp\Slideshow\. Every other file in the device folder was
                                    // downloaded beside it.
                                    if (GetSSsettingData_fromFile(EP_SSsetting_filepath))
                                    {
                                        EP_SSsetting_path.Foreground = new SolidColorBrush(Colors.Black);
                                        MsgDialog2 msgbox = new MsgDialog2();
                                        msgbox.Owner = this;
                                        msgbox.msgDialog2.Content = Resources["str_load_settingCompleted"];
                                        msgbox.ShowDialog();
                                    }
                                    else
                                    {
                                        MsgDialog2 msgbox = new MsgDialog2();
                                        msgbox.Owner = this;
                                        msgbox.msgDialog2.Content = Resources["str_load_settingFailed"];
                                        msgbox.ShowDialog();
                                    }
                                }
                            }
                            else
                            {
                                MsgDialog2 msgbox = new MsgDialog2();
                                msgbox.Owner = this;
                                msgbox.msgDialog2.Content = Resources["str_connectError"];
                                msgbox.ShowDialog();
                            }
                            break;
                        case (int)device_type.folder:
                            // The key is emptied so a key from an earlier load is not tried on
                            // this file. The second unzip attempt then repeats the first, and a
                            // protected zip goes on to the password dialog.
                            encryptKey = "";
                            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                            openFileDialog.Filter = "Slideshow settings file |config.json;Configuration_SlideShow_setting.zip|All files (*.*)|*.*";
                            openFileDialog.Title = "ファイルを選択 (Select file.)";
                            if (openFileDialog.ShowDialog() == true)
                            {
                                EP_SSsetting_clear();
                                // The path is shown in black and stored before loading, so a
                                // failed load still shows the chosen file.
                                EP_SSsetting_path.Text = System.IO.Path.GetFullPath(openFileDialog.FileName);
                                EP_SSsetting_path.Foreground = new SolidColorBrush(Colors.Black);
                                EP_SSsetting_filepath = EP_SSsetting_path.Text;
                                if (GetSSsettingData_fromFile(openFileDialog.FileName))
                                {
                                    MsgDialog2 msgbox = new MsgDialog2();
                                    msgbox.Owner = this;
                                    msgbox.msgDialog2.Content = Resources["str_load_completed"];
                                    msgbox.ShowDialog();
                                }
                                else
                                {
                                    MsgDialog2 msgbox = new MsgDialog2();
                                    msgbox.Owner = this;
                                    msgbox.msgDialog2.Content = Resources["str_load_failed"];
                                    msgbox.ShowDialog();
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// The confirmation's OK button is relabelled with str_Reset. Only an explicit OK clears;
        /// closing the dialog otherwise returns false or null.
        /// </summary>
        private void BtnEP_SSsetting_clear_Click(object sender, RoutedEventArgs e)
        {
            MsgDialog msgd = new MsgDialog();
            msgd.Owner = this;
            msgd.msgDialog.Content = this.Resources["str_SSsettingReset"];
            msgd.btn_OK.Content = this.Resources["str_Reset"];
            bool? dr = msgd.ShowDialog();
            if (dr == true)
            {
                EP_SSsetting_clear();
            }
        }

        /// <summary>
        /// Collects the controls into ep_SSset, writes config.json into tmpSlideshowDir and then
        /// sends that folder to the target picked in DeviceSelect. Parse errors, an unreadable
        /// UseEncrypt value and file errors all end in the str_SaveFailed message.
        /// </summary>
        private void BtnSave2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both lists are read from their shown text: hours "1" and minutes "30" give 30 *
                // 60 + 1 * 3600 = 5400 seconds.
                ep_SSset.interval = int.Parse(EP_SSsetting_interval.Text) * 60 + int.Parse(EP_SSsetting_intervalh.Text) * 3600;
                ep_SSset.test = false;
                // With auto-slide on, an interval under a minute (with whole minutes that means 0)
                // is refused outright. Anything under 600 seconds needs confirmation, and
                // confirming sets test to true. With auto-slide off, any interval passes and test
                // stays false.
                if (ep_SSset.interval < 60 && EP_SSsetting_autoSlide.IsOn == true)
                {
                    MsgDialog2 msg = new MsgDialog2();
                    msg.Owner = this;
                    msg.msgDialog2.Content = Resources["str_SS_intervalCaution2"];
                    msg.ShowDialog();
                    return;
                }
                if (ep_SSset.interval < 600 && EP_SSsetting_autoSlide.IsOn == true)
                {
                    MsgDialog msg = new MsgDialog();
                    msg.Owner = this;
                    msg.msgDialog.Content = Resources["str_SS_intervalCaution"];

                    if (msg.ShowDialog() == false)
                    {
                        return;
                    }
                    ep_SSset.test = true;
                }
                // sleepInterval always mirrors the slide interval.
                ep_SSset.sleepInterval = ep_SSset.interval;
                ep_SSset.sleepable = EP_SSsetting_PowerSaveMode.IsOn;
                ep_SSset.autoSlide = EP_SSsetting_autoSlide.IsOn;

                switch (EP_SSsetting_rotation.SelectedIndex)
                {
                    case 0:
                        ep_SSset.rotation = 0;
                        break;
                    case 1:
                        ep_SSset.rotation = 270;
                        break;
                    case 2:
                        ep_SSset.rotation = 90;
                        break;
                    case 3:
                        ep_SSset.rotation = 180;
                        break;
                    default:
                        break;
                }

                // The names are refilled in list-box order, which becomes the slide order in the
                // saved file, and imageCount is set from the same list.
                ep_SSset.imageList.Clear();

                if (imageLists != null)
                {
                    for (int i = 0; i < imageLists.Count; i++)
                    {
                        ep_SSset.imageList.Add(imageLists[i]);
                    }
                }
                ep_SSset.imageCount = ep_SSset.imageList.Count;

                JsonCreator json = new JsonCreator();
                string encodedData = json.Create(ep_SSset);
                // The name is appended with no separator, so tmpSlideshowDir must end with a backslash. The
                // same holds in GetThumbnailName.
                json.Output(encodedData, tmpSlideshowDir + @"config.json", false);

                DeviceSelect deviceSelect = new DeviceSelect();
                deviceSelect.Owner = this;
                // USB is only the preselection; the device the user confirms in the dialog decides
                // the target.
                deviceSelect.selected_device = (int)device_type.USB;

                if (deviceSelect.ShowDialog() == true)
                {
                    int useEncrypt = 0;

                    // When inifile exists, UseEncrypt must parse as an integer, otherwise the
                    // catch shows the save-failed message after config.json was already written.
                    // Only 1 turns encryption on, and without inifile saves are plain.
                    if (File.Exists(inifile))
                    {
                        useEncrypt = int.Parse(GetValueString("SETTINGS", "UseEncrypt", inifile));
                    }

                    switch (deviceSelect.selected_device)
                    {
                        case (int)device_type.USB:
                            if (DeviceSelect.CheckUSBdevice() != "")
                            {
                                // The password dialog runs before anything is written to the
                                // stick, so cancelling it leaves the stick untouched.
                                if (useEncrypt == 1)
                                {
                                    EncryptControl window = new EncryptControl();
                                    window.Owner = this;

                                    if (window.ShowDialog() == true)
                                    {
                                        EP_SSsetting_saveToUSB(true);
                                    }
                                }
                                else
                                {
                                    EP_SSsetting_saveToUSB(false);
                                }
                            }
                            else
                            {
                                MsgDialog2 msg = new MsgDialog2();
                                msg.Owner = this;
                                msg.msgDialog2.Content = Resources["str_noUSB"];
                                msg.ShowDialog();
                            }
                            break;
                        case (int)device_type.epDevice:
                            if (DeviceSelect.CheckEPdevice().Contains("EP-"))
                            {
                                bool complete = false;
                                // The first upload deletes everything but config.json in the
                                // device's Slideshow folder and sends the other files. config.json
                                // is then tried up to 10 times, 300 ms apart, with Thread.Sleep
                                // blocking the UI thread for up to about 3 seconds. If the first
                                // upload fails, no message is shown.
                                if (EP_SSsetting_upload("Slideshow", ""))
                                {
                                    for (int i = 0; i < 10; i++)
                                    {
                                        if (EP_SSsetting_upload("Slideshow", "config.json"))
                                        {
                                            complete = true;
                                            break;
                                        }
                                        Thread.Sleep(300);
                                    }
                                    
                                    if (complete)
                                    {
                                        MsgDialog2 msg = new MsgDialog2();
                                        msg.Owner = this;
                                        msg.msgDialog2.Content = Resources["str_savetoEP_Completed"];
                                        msg.ShowDialog();
                                    }
                                    else
                                    {
                                        MsgDialog2 msg = new MsgDialog2();
                                        msg.Owner = this;
                                        msg.msgDialog2.Margin = new Thickness(0, 25, 0, 0);
                                        // The resource holds a literal "&#xa;" sequence, which is
                                        // turned into a real line break here.
                                        msg.msgDialog2.Content = Resources["str_savetoEP_Failed"].ToString().Replace("&#xa;", "\n");
                                        msg.ShowDialog();
                                    }
                                }
                            }
                            else
                            {
                                MsgDialog2 msg = new MsgDialog2();
                                msg.Owner = this;
                                msg.msgDialog2.Content = Resources["str_connectError"];
                                msg.ShowDialog();
                            }
                            break;
                        case (int)device_type.folder:
                            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                            dialog.FileName = "config.json";
                            dialog.Filter = "Slideshow settings file (config.json)|config.json";
                            dialog.Title = "保存先を選択してください (Select saving path.)";

                            if (dialog.ShowDialog() == true)
                            {
                                if (useEncrypt == 1)
                                {
                                    EncryptControl window = new EncryptControl();
                                    window.Owner = this;

                                    if (window.ShowDialog() == true)
                                    {
                                        // The zip goes beside the chosen path under a fixed name,
                                        // whatever name was typed. An existing zip is deleted
                                        // first, then the whole of tmpSlideshowDir, config.json
                                        // included, is packed with encryptKey.
                                        string zipPath = System.IO.Path.GetDirectoryName(dialog.FileName) + @"\Configuration_SlideShow_setting.zip";

                                        if (System.IO.File.Exists(zipPath))
                                        {
                                            System.IO.File.Delete(zipPath);
                                        }

                                        Zip_fromFile(tmpSlideshowDir, zipPath, encryptKey);
                                        // Any plain config.json in that folder is removed, leaving
                                        // the settings only inside the zip. File.Delete does not
                                        // throw when the file is absent.
                                        File.Delete(System.IO.Path.GetDirectoryName(dialog.FileName) + @"\config.json");

                                        // Password.zip is copied only while Password.dat exists in
                                        // tmpOperationDir, and Password.dat is then deleted. A
                                        // later save copies Password.zip again only after
                                        // Password.dat reappears.
                                        if (File.Exists(tmpOperationDir + @"Password.dat"))
                                        {
                                            File.Copy(tmpOperationDir + @"Password.zip", System.IO.Path.GetDirectoryName(dialog.FileName) + @"\Password.zip", true);
                                            File.Delete(tmpOperationDir + @"Password.dat");
                                        }
                                        MsgDialog2 msg = new MsgDialog2();
                                        msg.Owner = this;
                                        msg.msgDialog2.Content = Resources["str_SSsettingSaved"];
                                        msg.ShowDialog();
                                    }
                                }
                                else
                                {
                                    // Without encryption, every file in tmpSlideshowDir, images and
                                    // config.json, is copied next to the chosen path, overwriting
                                    // files with the same name.
                                    DirectoryInfo dirInfo = new DirectoryInfo(tmpSlideshowDir);

                                    foreach (FileInfo file in dirInfo.EnumerateFiles())
                                    {
                                        file.CopyTo(System.IO.Path.GetDirectoryName(dialog.FileName) + @"\" + file.Name, true);
                                    }

                                    MsgDialog2 msg = new MsgDialog2();
                                    msg.Owner = this;
                                    msg.msgDialog2.Content = Resources["str_SSsettingSaved"];
                                    msg.ShowDialog();
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch
            {
                MsgDialog2 msg = new MsgDialog2();
                msg.Owner = this;
                msg.msgDialog2.Content = Resources["str_SaveFailed"];
                msg.ShowDialog();
            }
        }

        /// <summary>
        /// Saves straight to the USB stick, without the device picker, the interval checks or
        /// encryption. Unlike BtnSave2_Click, it leaves test and sleepInterval as they were.
        /// </summary>
        private void BtnSaveUsb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ep_SSset.interval = int.Parse(EP_SSsetting_interval.Text) * 60 + int.Parse(EP_SSsetting_intervalh.Text) * 3600;
                ep_SSset.sleepable = EP_SSsetting_PowerSaveMode.IsOn;
                ep_SSset.autoSlide = EP_SSsetting_autoSlide.IsOn;

                // Rotation is taken from the number shown in the combo text, not from the index
                // mapping used in BtnSave2_Click. Non-numeric text throws, and the catch shows the
                // save-failed message.
                ep_SSset.rotation = int.Parse(EP_SSsetting_rotation.Text);

                ep_SSset.imageList.Clear();

                if (imageLists != null)
                {
                    for (int i = 0; i < imageLists.Count; i++)
                    {
                        ep_SSset.imageList.Add(imageLists[i]);
                    }
                }

                ep_SSset.imageCount = ep_SSset.imageList.Count;

                JsonCreator json = new JsonCreator();
                json.Output(json.Create(ep_SSset), tmpSlideshowDir + @"config.json", false);

                // EP_SSsetting_saveToUSB shows its own confirmation, success and failure messages.
                // With no stick, nothing further happens after config.json is written.
                EP_SSsetting_saveToUSB(false);
            }
            catch
            {
                MsgDialog2 msg = new MsgDialog2();
                msg.Owner = this;
                msg.msgDialog2.Content = Resources["str_SaveFailed"];
                msg.ShowDialog();
            }
        }

        /// <summary>
        /// Saves straight to the display with no interval checks and no success message. The
        /// results of both uploads are ignored, so only an exception shows the failure message.
        /// </summary>
        private void BtnSaveDevice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ep_SSset.sleepable = EP_SSsetting_PowerSaveMode.IsOn;
                ep_SSset.autoSlide = EP_SSsetting_autoSlide.IsOn;

                ep_SSset.rotation = int.Parse(EP_SSsetting_rotation.Text);
                ep_SSset.interval = int.Parse(EP_SSsetting_interval.Text) * 60 + int.Parse(EP_SSsetting_intervalh.Text) * 3600;

                ep_SSset.imageList.Clear();

                if (imageLists != null)
                {
                    for (int i = 0; i < imageLists.Count; i++)
                    {
                        ep_SSset.imageList.Add(imageLists[i]);
                    }
                }

                ep_SSset.imageCount = ep_SSset.imageList.Count;

                JsonCreator json = new JsonCreator();
                string encodedData = json.Create(ep_SSset);

                // This relative path is resolved from the working directory. EP_SSsetting_upload
                // reads the same .\tmp\Slideshow\ folder, so the device gets whatever that folder
                // holds.
                json.Output(encodedData, @".\tmp\Slideshow\config.json", false);

                // With an empty filename, the upload sends every file except config.json, which
                // follows on its own.
                EP_SSsetting_upload("Slideshow", "");
                EP_SSsetting_upload("Slideshow", "config.json");
            }
            catch
            {
                MsgDialog2 msg = new MsgDialog2();
                msg.Owner = this;
                msg.msgDialog2.Content = Resources["str_SaveFailed"];
                msg.ShowDialog();
            }
        }

        /// <summary>
        /// Accepts only file drops. The faint blue highlight (alpha 0x20) appears on MenuItem1
        /// while the pointer is over MenuItem1, the get or clear buttons, or the path box.
        /// </summary>
        private void EP_SSsetting_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;

            e.Effects = DragDropEffects.All;
            if (e.Source == MenuItem1 || e.Source == BtnEP_SSsetting || e.Source == BtnEP_SSsetting_clear || e.Source == EP_SSsetting_path)
            {
                MenuItem1.Background = new SolidColorBrush(Color.FromArgb(0x20, 0x32, 0x96, 0xC8));
            }
        }

        /// <summary>
        /// Only leaving MenuItem1 itself clears the highlight; a drop on one of the four targets
        /// clears it as well.
        /// </summary>
        private void EP_SSsetting_DragLeave(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Source == MenuItem1)
            {
                MenuItem1.Background = new SolidColorBrush(Color.FromArgb(0x00, 0xFF, 0xFF, 0xFF));
            }
        }

        /// <summary>
        /// Only the first dropped path is used, and only when it is dropped on the same four
        /// controls DragOver highlights. It loads with no completion message, and the load result
        /// is ignored.
        /// </summary>
        private void EP_SSsetting_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;

            /* ドロップされたファイルやディレクトリの取得 */
            string[] filePaths
                = (string[])e.Data.GetData(DataFormats.FileDrop, false);


            try
            {
                // The shell lookup runs before the target check. A file the shell can't open ends
                // the drop in the silent catch before anything is cleared.
                var sf = ShellFile.FromFilePath(filePaths[0]);
                sf.Thumbnail.FormatOption = ShellThumbnailFormatOption.IconOnly;
                if (e.Source == MenuItem1 || e.Source == BtnEP_SSsetting || e.Source == BtnEP_SSsetting_clear || e.Source == EP_SSsetting_path)
                {
                    EP_SSsetting_clear();
                    EP_SSsetting_path.Text = System.IO.Path.GetFullPath(filePaths[0]);
                    EP_SSsetting_path.Foreground = new SolidColorBrush(Colors.Black);
                    EP_SSsetting_filepath = System.IO.Path.GetFullPath(filePaths[0]);
                    MenuItem1.Background = new SolidColorBrush(Color.FromArgb(0x00, 0xFF, 0xFF, 0xFF));
                    GetSSsettingData_fromFile(filePaths[0]);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Handled stops the bubbling DragOver, so controls such as a TextBox, which handle
        /// drag-over themselves, don't replace the effect set here.
        /// </summary>
        private void EP_SSsetting_PreviewDragOver(object sender, System.Windows.DragEventArgs e)
        {
            EP_SSsetting_DragOver(sender, e);
            e.Handled = true;
        }

        /// <summary>
        /// Unlike the drag-over, Handled is not set here, so the drop event goes on bubbling.
        /// </summary>
        private void EP_SSsetting_PreviewDrop(object sender, System.Windows.DragEventArgs e)
        {
            EP_SSsetting_Drop(sender, e);
        }

        /// <summary>
        /// Reads from the first ready removable drive only: Slideshow\config.json when present,
        /// otherwise the zip in ConfigurationService\Operation. It shows a completion or failure
        /// message and returns true only on a successful load. With no ready removable drive, it
        /// shows nothing and returns false.
        /// </summary>
        private bool EP_SSsetting_loadFromUSB(string foldername, string filename)
        {
            bool Completed = false;
            // Emptied for the same reason as in the file picker: the zip is first tried without a
            // key.
            encryptKey = "";

            try
            {

                foreach (DriveInfo d in DriveInfo.GetDrives())
                {
                    if ((d.DriveType == DriveType.Removable) && (d.IsReady == true))
                    {
                        string root_dir = d.RootDirectory.FullName;
                        // Shows the volume label and the drive, e.g. "STICK (E:)" for root "E:\",
                        // with the root's trailing backslash cut off.
                        EP_SSsetting_path.Text = d.VolumeLabel + " (" + root_dir.Substring(0, root_dir.Length - 1) + ")";
                        EP_SSsetting_path.Foreground = new SolidColorBrush(Colors.Black);
                        string file = d.RootDirectory.FullName;

                        // The root already ends with a backslash, so these paths carry a doubled
                        // one, as in "E:\\Slideshow\config.json", which Windows path handling
                        // accepts.
                        if (File.Exists(file + @"\" + foldername + @"\" + filename))
                        {
                            file = file + @"\" + foldername + @"\" + filename;
                        }

                        else
                        {
                            // The zip fallback is chosen without checking that it exists. A
                            // missing zip makes the load return false and shows the failure
                            // message.
                            file = file + @"\ConfigurationService\Operation\" + "Configuration_SlideShow_setting.zip";
                        }

                        EP_SSsetting_filepath = file;

                        if (GetSSsettingData_fromFile(file) == true)
                        {
                            MsgDialog2 msg = new MsgDialog2();
                            msg.Owner = this;
                            msg.msgDialog2.Content = Resources["str_load_settingCompleted"];
                            msg.ShowDialog();
                            Completed = true;
                        }
                        else
                        {
                            MsgDialog2 msg = new MsgDialog2();
                            msg.Owner = this;
                            msg.msgDialog2.Content = Resources["str_load_settingFailed"];
                            msg.ShowDialog();
                        }
                        break;
                    }
                }
            }
            catch
            {
                MsgDialog2 msg = new MsgDialog2();
                msg.Owner = this;
                msg.msgDialog2.Content = Resources["str_load_settingFailed"];
                msg.ShowDialog();
            }
            return Completed;
        }

        /// <summary>
        /// Writes to the first ready removable drive only, after a confirmation; cancelling writes
        /// nothing and shows nothing. The stick's Slideshow folder is emptied and any old zip
        /// removed first, so afterwards the stick holds either the plain files or the zip from this
        /// save.
        /// </summary>
        private void EP_SSsetting_saveToUSB(bool encrypt)
        {
            try
            {
                foreach (DriveInfo d in DriveInfo.GetDrives())
                {
                    if ((d.DriveType == DriveType.Removable) && (d.IsReady == true))
                    {
                        string slideshowDir = d.RootDirectory.FullName + @"\Slideshow\";
                        string operationDir = d.RootDirectory.FullName + @"\ConfigurationService\Operation\";

                        if (!Directory.Exists(slideshowDir))
                        {
                            Directory.CreateDirectory(slideshowDir);
                        }

                        if (!Directory.Exists(operationDir))
                        {
                            Directory.CreateDirectory(operationDir);
                        }

                        try
                        {
                            MsgDialog msg = new MsgDialog();
                            msg.Owner = this;
                            msg.msgDialog.Content = Resources["str_deleteUSB_Completed"];
                            if (msg.ShowDialog() == true)
                            {
                                DirectoryInfo dirInfo = new DirectoryInfo(slideshowDir);

                                foreach (FileInfo file in dirInfo.EnumerateFiles())
                                {
                                    file.Delete();
                                }

                                string zip_file = operationDir + @"Configuration_SlideShow_setting.zip";

                                if (System.IO.File.Exists(zip_file))
                                {
                                    System.IO.File.Delete(zip_file);
                                }

                                // Encrypted: all of tmpSlideshowDir, images and config.json, goes
                                // into the zip, and the stick's Slideshow folder stays empty.
                                if (encrypt)
                                {
                                    Zip_fromFile(tmpSlideshowDir, zip_file, encryptKey);

                                    File.Delete(slideshowDir + @"config.json");

                                    if (File.Exists(tmpOperationDir + @"Password.dat"))
                                    {
                                        // Same Password.dat rule as the folder save in
                                        // BtnSave2_Click.
                                        File.Copy(tmpOperationDir + @"Password.zip", operationDir + @"Password.zip", true);
                                        File.Delete(tmpOperationDir + @"Password.dat");
                                    }
                                }
                                else
                                {
                                    DirectoryInfo dirInfo2 = new DirectoryInfo(tmpSlideshowDir);

                                    foreach (FileInfo file in dirInfo2.EnumerateFiles())
                                    {
                                        file.CopyTo(slideshowDir + file.Name, true);
                                    }
                                }
                                MsgDialog2 msg2 = new MsgDialog2();
                                msg2.Owner = this;
                                msg2.msgDialog2.Content = Resources["str_savetoUSB_Completed"];
                                msg2.ShowDialog();
                            }
                        }
                        catch
                        {
                            MsgDialog2 msg = new MsgDialog2();
                            msg.Owner = this;
                            msg.msgDialog2.Content = Resources["str_savetoUSB_Failed"];
                            msg.ShowDialog();
                        }
                        break;
                    }
                }
            }
            catch
            {
                MsgDialog2 msg = new MsgDialog2();
                msg.Owner = this;
                msg.msgDialog2.Content = Resources["str_savetoUSB_Failed"];
                msg.ShowDialog();
            }
        }

        /// <summary>
        /// Downloads from every connected device whose name holds "EP-", through DisplayObject;
        /// only the Slideshow folder is handled. It returns true once DisplayFolderContents reports
        /// config.json downloaded. Otherwise the failure message is shown here, which is why
        /// callers add none.
        /// </summary>
        private bool EP_SSsetting_download(string foldername, string filename)
        {
            bool Completed = false;
            try
            {
                var pd_collection = new PortableDeviceCollection();
                pd_collection.Refresh();

                Log("EP_SSsetting_download:count " + pd_collection.Count.ToString());

                foreach (PortableDevice device in pd_collection)
                {
                    try
                    {
                        device.Connect();
                        Log("EP_SSsetting_download( " + device.FriendlyName + ")");

                        if (device.FriendlyName.Contains("EP-"))
                        {
                            foreach (var portableDeviceObject in device.GetContents().Files)
                            {
                                // The break leaves only this device's object loop, so later
                                // devices in the collection are still connected and searched. Each
                                // device is disconnected on both paths.
                                if (foldername == "Slideshow" && DisplayObject(device, portableDeviceObject, foldername, filename, "download"))
                                {
                                    Completed = true;
                                    Log("EP_SSsetting_download(" + filename + ") : success");
                                    break;
                                }
                            }
                        }
                        device.Disconnect();
                    }
                    catch
                    {
                        device.Disconnect();
                    }
                }
            }
            catch
            {
                Log("EP_SSsetting_download (" + filename + "): error");
            }

            if (!Completed)
            {
                MsgDialog2 msg = new MsgDialog2();
                msg.Owner = this;
                // The top margin and the line-break replacement match the upload failure message
                // in BtnSave2_Click.
                msg.msgDialog2.Margin = new Thickness(0, 25, 0, 0);
                msg.msgDialog2.Content = this.Resources["str_loadfromEP_Failed"].ToString().Replace("&#xa;","\n");

                msg.ShowDialog();
            }

            return Completed;
        }

        /// <summary>
        /// For Slideshow, a filename other than config.json deletes every file in the device folder
        /// except config.json ("delete"); config.json deletes only that file ("delete2"). It
        /// returns true once any top-level object of an "EP-" device was visited, whether or not a
        /// file was found. The pass also records device_upload and Slideshow_folderid for
        /// EP_SSsetting_upload.
        /// </summary>
        private bool EP_SSsetting_delete(string foldername, string filename)
        {
            bool Completed = false;
            try
            {
                var pd_collection = new PortableDeviceCollection();
                pd_collection.Refresh();

                foreach (PortableDevice device in pd_collection)
                {
                    try
                    {
                        device.Connect();

                        if (device.FriendlyName.Contains("EP-"))
                        {
                            foreach (var portableDeviceObject in device.GetContents().Files)
                            {
                                if (foldername == "Slideshow" && filename != "config.json")
                                {
                                    // The name is passed as "" because DisplayFolderContents
                                    // chooses what to delete by flag alone.
                                    DisplayObject(device, portableDeviceObject, foldername, "", "delete");
                                    Log("EP_SSsetting_delete(" + foldername + ") : success");
                                    Completed = true;
                                }
                                else if (foldername == "Slideshow" && filename == "config.json")
                                {
                                    DisplayObject(device, portableDeviceObject, foldername, "", "delete2");
                                    Log("EP_SSsetting_delete(" + filename + ") : success");
                                    Completed = true;
                                }
                            }
                        }
                        device.Disconnect();
                    }
                    catch
                    {
                        device.Disconnect();
                    }
                }
            }
            catch
            {
                Log("EP_SSsetting_delete(" + foldername + ") : error");
            }
            return Completed;
        }

        /// <summary>
        /// Deletes first, then sends files from .\tmp\&lt;foldername&gt;\: "" uploads every file
        /// but config.json, and "config.json" uploads only that file. It returns true when the
        /// Slideshow listing finished, even if no file matched, and false on any exception, such as
        /// when no delete pass has recorded device_upload.
        /// </summary>
        private bool EP_SSsetting_upload(string foldername, string filename)
        {
            bool Completed = false;
            try
            {
                if (filename != "config.json")
                {
                    EP_SSsetting_delete(foldername, "");
                }
                else if (filename == "config.json")
                {
                    EP_SSsetting_delete(foldername, "config.json");
                }

                device_upload.Connect();
                if (device_upload.FriendlyName.Contains("EP-"))
                {
                    device_upload.GetContents();

                    // Relative to the working directory, like the path BtnSaveDevice_Click writes
                    // to.
                    string upload_dir = @".\tmp\" + foldername + @"\";

                    if (foldername == "Slideshow")
                    {
                        DirectoryInfo dirInfo = new DirectoryInfo(upload_dir);

                        foreach (FileInfo file in dirInfo.EnumerateFiles())
                        {
                            if (filename != "config.json" && file.Name != "config.json")
                            {
                                device_upload.UploadFile(Slideshow_folderid, file.FullName);
                                Log("EP_SSsetting_upload(" + file.Name + ") : success");
                            }
                            else if (filename == "config.json" && file.Name == "config.json")
                            {
                                device_upload.UploadFile(Slideshow_folderid, file.FullName);
                                Log("EP_SSsetting_upload(" + file.Name + ") : success");
                            }
                        }
                        Completed = true;
                    }
                }
                device_upload.Disconnect();
            }
            catch
            {
                Log("EP_SSsetting_upload : error");
            }
            return Completed;
        }

        /// <summary>
        /// Downloads filename from foldername (such as ConfigurationService\Operation) on an "EP-"
        /// device into tmpOperationDir. The polls call it every 2 seconds while a reply is awaited, so it
        /// shows no message; true only when the file was downloaded.
        /// </summary>
        private bool EP_setting_download(string foldername, string filename)
        {
            return EP_setting_operation(foldername, filename, "download");
        }

        /// <summary>
        /// Deletes filename in foldername when it is there. True when the folder was reached, even
        /// if it held no such file.
        /// </summary>
        private bool EP_setting_delete(string foldername, string filename)
        {
            return EP_setting_operation(foldername, filename, "delete");
        }

        /// <summary>
        /// Walks every "EP-" device for foldername and runs flag ("download" or "delete") on
        /// filename there through DisplayFolderContents_Operation.
        /// </summary>
        private bool EP_setting_operation(string foldername, string filename, string flag)
        {
            bool Completed = false;
            try
            {
                var pd_collection = new PortableDeviceCollection();
                pd_collection.Refresh();

                foreach (PortableDevice device in pd_collection)
                {
                    try
                    {
                        device.Connect();

                        if (device.FriendlyName.Contains("EP-"))
                        {
                            foreach (var portableDeviceObject in device.GetContents().Files)
                            {
                                // Only top-level folders are searched. The break ends this
                                // device's loop after the first success, but later devices are
                                // still tried.
                                if (portableDeviceObject is PortableDeviceFolder && DisplayFolderContents_Operation(device, (PortableDeviceFolder)portableDeviceObject, foldername, filename, flag))
                                {
                                    Completed = true;
                                    Log("EP_setting_" + flag + "(" + filename + ") : success");
                                    break;
                                }
                            }
                        }
                        device.Disconnect();
                    }
                    catch
                    {
                        device.Disconnect();
                        Log("EP_setting_" + flag + "(" + filename + ") : error");
                    }
                }
            }
            catch
            {
                Log("EP_setting_" + flag + "(" + filename + ") : error");
            }
            return Completed;
        }

        /// <summary>
        /// Sends tmpOperationDir + filename into foldername. The delete pass runs first: it removes a file
        /// of that name there and sets device_upload and Operation_folderid, which the upload
        /// relies on.
        /// </summary>
        private bool EP_setting_upload(string foldername, string filename)
        {
            bool Completed = false;
            try
            {
                // A device where the folder is not reached makes the delete return false, so
                // nothing is sent and false is returned.
                if (EP_setting_delete(foldername, filename))
                {
                    device_upload.Connect();
                    device_upload.UploadFile(Operation_folderid, tmpOperationDir + filename);
                    device_upload.Disconnect();
                    Log("EP_setting_upload(" + filename + ") : success");
                    Completed = true;
                }
            }
            catch
            {
                Log("EP_setting_upload(" + filename + ") : error");
            }
            return Completed;
        }

        /// <summary>
        /// Only folder objects are searched, so a top-level file gives false. The path box and
        /// EP_SSsetting_filepath are set to the device name first, so every download and delete
        /// pass, including those run before uploads, changes the shown path. A successful download
        /// then overwrites EP_SSsetting_filepath with the local config.json path.
        /// </summary>
        private bool DisplayObject(PortableDevice device, PortableDeviceObject portableDeviceObject,string foldername,string filename,string flag)
        {
            bool Completed = false;
            EP_SSsetting_path.Text = device.FriendlyName + @":   ";
            EP_SSsetting_filepath = device.FriendlyName + ":" + portableDeviceObject.Name;
            if (portableDeviceObject is PortableDeviceFolder)
            {
                if (DisplayFolderContents(device, (PortableDeviceFolder)portableDeviceObject,foldername,filename,flag))
                {
                    Completed = true;
                }
            }
            return Completed;
        }

        /// <summary>
        /// Depth-first search that descends only into folders named "Pictures". A folder named
        /// foldername is handled and ends the search at its level, even when foldername is not
        /// "Slideshow", which does nothing there. Storage, then Pictures, then Slideshow is reached
        /// by one recursion.
        /// </summary>
        private bool DisplayFolderContents(PortableDevice device, PortableDeviceFolder folder, string foldername, string filename, string flag)
        {
            bool Completed = false;

            foreach (var portableDeviceObject in folder.Files)
            {
                try
                {
                    if (portableDeviceObject is PortableDeviceFolder)
                    {
                        if (portableDeviceObject.Name == "Pictures" || portableDeviceObject.Name == foldername)
                        {
                            if (portableDeviceObject.Name == foldername)
                            {
                                if (foldername == "Slideshow")
                                {
                                    Slideshow_folderid = portableDeviceObject.Id;
                                    device_upload = device;
                                    // Relative to the working directory, the same folder
                                    // EP_SSsetting_upload later reads from.
                                    string ssdir = @".\tmp\" + foldername + @"\";

                                    if (!Directory.Exists(ssdir))
                                    {
                                        Directory.CreateDirectory(ssdir);
                                    }
                                    foreach (var portableDeviceObject1 in ((PortableDeviceFolder)portableDeviceObject).Files)
                                    {
                                        // "download" fetches every file in the folder, images and
                                        // config.json, into ssdir, and only finding config.json
                                        // among them makes the result true. "delete" removes every
                                        // file but config.json; "delete2" removes config.json and
                                        // stops. A subfolder fails the file cast, and the catch
                                        // logs it and ends this folder's loop.
                                        if (flag == "download")
                                        {
                                            device.DownloadFile((PortableDeviceFile)portableDeviceObject1, ssdir);

                                            if (portableDeviceObject1.Name == filename && filename == "config.json")
                                            {
                                                ConfigJson_fileid = portableDeviceObject1.Id;
                                                EP_SSsetting_filepath = ssdir + portableDeviceObject1.Name;
                                                Completed = true;
                                            }
                                        }
                                        else if (flag == "delete" && portableDeviceObject1.Name != "config.json")
                                        {
                                            device_upload.DeleteFile((PortableDeviceFile)portableDeviceObject1);
                                        }
                                        else if (flag == "delete2" && portableDeviceObject1.Name == "config.json")
                                        {
                                            device_upload.DeleteFile((PortableDeviceFile)portableDeviceObject1);
                                            break;
                                        }
                                    }
                                }
                                // Handling the named folder ends the scan at this level, so
                                // same-named siblings are not visited.
                                break;
                            }
                            // Reached only for "Pictures". A true result from below also ends this
                            // level.
                            if (DisplayFolderContents(device, (PortableDeviceFolder)portableDeviceObject,foldername,filename, flag))
                            {
                                Completed = true;
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    Log("DisplayFolderContents_Operation: error" + portableDeviceObject.Name);
                }
            }
            return Completed;
        }

        /// <summary>
        /// foldername is a backslash path: its first part is looked for in folder and the rest
        /// below it. In the last folder, filename is downloaded into tmpOperationDir ("download", true when
        /// done) or deleted when there ("delete", true once the folder is reached).
        /// </summary>
        private bool DisplayFolderContents_Operation(PortableDevice device, PortableDeviceFolder folder, string foldername, string filename, string flag)
        {
            bool Completed = false;
            // Splitting with a limit of 2 keeps the rest whole: "ConfigurationService\Operation"
            // gives "ConfigurationService" and "Operation", and the recursion splits "Operation"
            // into a single part.
            string[] names = foldername.Split(new char[] { '\\' }, 2);

            foreach (var portableDeviceObject in folder.Files)
            {
                try
                {
                    if (portableDeviceObject is PortableDeviceFolder && portableDeviceObject.Name == names[0])
                    {
                        if (names.Length > 1)
                        {
                            // The first folder with a matching name decides the result; the break
                            // below keeps same-named siblings from being searched.
                            Completed = DisplayFolderContents_Operation(device, (PortableDeviceFolder)portableDeviceObject, names[1], filename, flag);
                        }
                        else
                        {
                            // Set as soon as the last folder is found; EP_setting_upload relies on
                            // both after its delete pass.
                            Operation_folderid = portableDeviceObject.Id;
                            device_upload = device;
                            Completed = (flag == "delete");

                            foreach (var portableDeviceObject1 in ((PortableDeviceFolder)portableDeviceObject).Files)
                            {
                                if (portableDeviceObject1 is PortableDeviceFile && portableDeviceObject1.Name == filename)
                                {
                                    // Records the matched file's id for either flag.
                                    SettingsInfo_fileid = portableDeviceObject1.Id;
                                    if (flag == "download")
                                    {
                                        device.DownloadFile((PortableDeviceFile)portableDeviceObject1, tmpOperationDir);
                                        Completed = true;
                                    }
                                    else if (flag == "delete")
                                    {
                                        device.DeleteFile((PortableDeviceFile)portableDeviceObject1);
                                    }
                                    break;
                                }
                            }
                        }
                        break;
                    }
                }
                catch
                {
                    Log("DisplayFolderContents_Operation: error" + portableDeviceObject.Name);
                }
            }
            return Completed;
        }

        /// <summary>
        /// Converts a PDF to page images on a worker thread while a modal progress dialog shows.
        /// The pages are moved into tmpSlideshowDir under unique names, and those names are
        /// appended to imageLists in page order. Errors outside the worker, such as in the list
        /// update, show str_ReadPDFtoImage_Failed.
        /// </summary>
        async Task ReadPDFtoImage2(string pdfName)
        {
            try
            {
                ProgressDialog progDialog = new ProgressDialog();
                progDialog.Owner = this;
                progDialog.progressDialog.Content = Resources["str_LoadingPDF"];

                // The task runs on the thread pool and uses Dispatcher.Invoke to open the dialog
                // on the UI thread, blocking the worker until the dialog closes. ShowDialog keeps
                // the dispatcher processing, so the continuation after the await below runs inside
                // it, and its Close ends the dialog.
                var task = new Task(() =>
                {
                    var dispatcher = Application.Current.Dispatcher;
                    dispatcher.Invoke(() =>
                    {
                        return progDialog.ShowDialog(); // 同期処理なので、表示中に処理が止まります
                    });
                });

                task.Start();

                // Filled on the worker and read only after the await, so the two threads never use
                // it at the same time.
                var ThumbnailPathList = new List<string>();

                // Task.Runで新しいスレッドを作成して実行
                if (await Task.Run(() =>
                {
                    try
                    {
                        List<string> NewimagePath = PdfManager.ReadPDFtoImage(pdfName, 0);
                        Log("EP_SSsetting_ReadPDFtoImage (" + pdfName + ")");
                        foreach (string imagepath in NewimagePath)
                        {        
                            if (File.Exists(imagepath))
                            {
                                string thumbnail = GetThumbnailName(imagepath, pdfName);
                                // Each page is moved into tmpSlideshowDir under a unique name, and only the
                                // bare file name goes into the list. Saving and deleting rebuild
                                // the path from tmpSlideshowDir.
                                File.Move(imagepath, thumbnail);
                                ThumbnailPathList.Add(System.IO.Path.GetFileName(thumbnail));
                            }
                        }
                        // Pages are listed only when the whole worker run succeeds. After a
                        // failure part-way, pages already moved stay in tmpSlideshowDir with no
                        // list entry.
                        return true;
                    }
                    catch
                    {
                        Log("EP_SSsetting_ReadPDFtoImage (" + pdfName + "): Thumbnail error");
                        return false;
                    }
                }))
                {
                    foreach (string thumbnail in ThumbnailPathList)
                    {
                        // Added with no duplicate check, since GetThumbnailName already gives each
                        // page a name that is free in the folder.
                        imageLists.Add(thumbnail);
                    }
                }
                progDialog.Close();
            }
            catch
            {
                Log("EP_SSsetting_ReadPDFtoImage (" + pdfName + "): error");
                MsgDialog2 msg = new MsgDialog2();
                msg.Owner = this;
                msg.msgDialog2.Content = Resources["str_ReadPDFtoImage_Failed"];
                msg.ShowDialog();
            }
        }

        /// <summary>
        /// Converts the PDF, then redraws the preview for the current selection.
        /// Btn_imageListAdd_Click selects the last entry once all files are done.
        /// </summary>
        async Task PDF_Load(string pdfName)
        {
            await ReadPDFtoImage2(pdfName);

            ImageList_ImageView(EP_SSsetting_rotation.SelectedIndex, EP_SSsetting_imageList.SelectedIndex);
        }

        /// <summary>
        /// Picks the first free "&lt;pdf file name&gt;_&lt;n&gt;&lt;page extension&gt;" in tmpSlideshowDir.
        /// For example, "a.pdf" with a ".png" page gives "a.pdf_1.png". If any file in tmpSlideshowDir
        /// already has the base name "a.pdf_1", whatever its extension, it tries "a.pdf_2.png", and
        /// so on.
        /// </summary>
        private static string GetThumbnailName(string sourcePath, string pdfName)
        {
            var count = 1;
            bool IsExist;
            string newThumbnailPath;
            do
            {
                newThumbnailPath = tmpSlideshowDir + System.IO.Path.GetFileName(pdfName) + "_" + count + System.IO.Path.GetExtension(sourcePath);
                string newThumbnailName = System.IO.Path.GetFileNameWithoutExtension(newThumbnailPath);
                // count is raised before the check, but newThumbnailPath already holds the tested
                // number, so the path returned is the one found free.
                count++;
                // Names are compared case-sensitively, and the folder is listed again on every
                // try, so k tries cost k listings.
                IsExist = Directory.GetFiles(tmpSlideshowDir).Any(file => System.IO.Path.GetFileNameWithoutExtension(file) == newThumbnailName);

            } while (IsExist);
            return newThumbnailPath;
        }

        /// <summary>
        /// Expects a BitmapImage still between BeginInit and EndInit, as ImageList_ImageView hands
        /// it, because Rotation must be set before EndInit. Any other BitmapSource fails the cast
        /// and lands in the silent catch.
        /// </summary>
        private void PDF_ImageView(BitmapSource bmpSource)
        {
            try
            {                
                var bmpImage = (BitmapImage)bmpSource;

                // Landscape uses the same mapping as the save: index 0, 1, 2 and 3 give 0, 270, 90
                // and 180 degrees.
                if (EP_SSsetting_landport.SelectedIndex == 0)
                {
                    switch (EP_SSsetting_rotation.SelectedIndex)
                    {
                        case 0:
                            bmpImage.Rotation = Rotation.Rotate0;
                            break;
                        case 1:
                            bmpImage.Rotation = Rotation.Rotate270;
                            break;
                        case 2:
                            bmpImage.Rotation = Rotation.Rotate90;
                            break;
                        case 3:
                            bmpImage.Rotation = Rotation.Rotate180;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Portrait adds 270 degrees to each landscape value: index 1 gives 270 + 270 =
                    // 540, that is 180; index 2 gives 90 + 270 = 360, that is 0.
                    switch (EP_SSsetting_rotation.SelectedIndex)
                    {
                        case 0:
                            bmpImage.Rotation = Rotation.Rotate270;
                            break;
                        case 1:
                            bmpImage.Rotation = Rotation.Rotate180;
                            break;
                        case 2:
                            bmpImage.Rotation = Rotation.Rotate0;
                            break;
                        case 3:
                            bmpImage.Rotation = Rotation.Rotate90;
                            break;
                        default:
                            break;
                    }
                }

                // With OnLoad caching, EndInit reads the file now. A missing or unreadable file
                // throws into the catch below, and the previous picture stays.
                bmpImage.EndInit();
                if (EP_SSsetting_landport.SelectedIndex == 0)
                {

                    // Landscape fixes the width and portrait below fixes the height, with the same
                    // two sizes. Stretch.Fill then scales the picture to that box whatever its own
                    // proportions.
                    if (EP_SSsetting_aspect.SelectedIndex == 0)
                    {
                        prev_image.Width = 4 * 57;
                    }
                    else
                    {
                        prev_image.Width = 4 * 76;
                    }
                    
                    prev_image.Stretch = Stretch.Fill;
                    prev_image.Source = bmpImage;
                }

                else
                {
                    // Portrait height is 4 * 57 = 228 for aspect 0, or 4 * 76 = 304 otherwise.
                    if (EP_SSsetting_aspect.SelectedIndex == 0)
                    {
                        prev_image_p.Height = 4 * 57;
                    }
                    else
                    {
                        prev_image_p.Height = 4 * 76;
                    }

                    prev_image_p.Stretch = Stretch.Fill;
                    prev_image_p.Source = bmpImage;
                }
            }
            catch
            {
                
            }
        }
    }
}
