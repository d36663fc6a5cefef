/*
 * Lets the user write a note for one photo location and returns it to the screen that opened it.
 * The constructor reads the photo type, location id, inspection status and any earlier note from a
 * dictionary in the navigation Parameter. SaveNote later overwrites Parameter with the note text,
 * ID with the location id and MessageString with the button used, then closes this view model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using Plugin.Settings;
using ZenveZa.Services;
using ZenveZa.Services.Impl;

namespace ZenveZa
{
    public class NotesViewModel : SACBaseViewModel
    {
        public int CurrLocationId;
        public int Phototype;
        private int _inspectionStatus;
        public NotesViewModel()
        {
           // Each key must be present with the right type. A missing key throws
           // KeyNotFoundException, and a non-int value throws InvalidCastException. A Parameter
           // that is not such a dictionary skips all four.
           INavigationParameter navigationParameter = Mvx.IoCProvider.Resolve<INavigationParameter>();
            Dictionary<string, object> parameters = navigationParameter.Parameter as Dictionary<string, object>;

            if (parameters != null)
            {
                Phototype = (int)parameters["aPhotoType"];
                CurrLocationId = (int)parameters["locationId"];
                InspectionStatus = (int)parameters["aInspectionStatus"];
                Note = parameters["strNote"] as string;
            }

            // Puts the same dictionary back, or null if the cast failed, until SaveNote replaces
            // it.
            navigationParameter.Parameter = parameters;
            AddCommonUI();

        }

        public void AddCommonUI()
        {
            BaseScreenTitle = TextScreenTitle;
            IsRightBtnVisible = true;
            IsBackBtnVisible = true;
        }
        public int InspectionStatus
        {
            get
            {
                return _inspectionStatus;
            }
            set
            {
                _inspectionStatus = value;
                RaisePropertyChanged(() => InspectionStatus);
            }
        }
        public static string TextScreenTitle => "AddNote_Label_ScreenTitle";

        public string AddNoteScreenTitle => this["AddNote_Label_ScreenTitle"];

        public string PlaceHolderEnterNote => this["AddNote_PlaceHolder_EnterNote"];

        public string AddNoteButtonNextTitle => this["AddNote_Button_SaveTitle"];
        #region Variables
        private string _note = "";
        public string Note
        {
            get
            {
                return _note;
            }
            set
            {
                _note = value;
                RaisePropertyChanged(() => Note);
            }
        }

        #endregion

        #region Commands

        ICommand _saveNoteCommand;
        public ICommand SaveNoteCommand
        {
            get
            {
                _saveNoteCommand = _saveNoteCommand ?? new MvxCommand(DoSaveNoteCommand);
                return _saveNoteCommand;
            }
        }

        /// <summary>
        /// An empty message marks a plain save, while CaptureNextCommand sends "CaptureNext", so
        /// the receiving screen can tell the two apart.
        /// </summary>
        public void DoSaveNoteCommand()
        {
            SaveNote("");
        }

        ICommand _captureNextCommand;
        public ICommand CaptureNextCommand
        {
            get
            {
                _captureNextCommand = _captureNextCommand ?? new MvxCommand(DoCaptureNextCommand);
                return _captureNextCommand;
            }
        }

        public void DoCaptureNextCommand()
        {
            SaveNote("CaptureNext");
        }

        /// <summary>
        /// The result is written before Close, so it is in place when the previous screen resumes.
        /// The loader is dismissed only after closing.
        /// </summary>
        public async void SaveNote(string Message)
        {

            SACCommonUtility.Instance.ShowProgressBar("Common_Progress_Message");

            //Artifical delay to complete Loader setup
            await Task.Delay(600);

            INavigationParameter navigationParameter = Mvx.IoCProvider.Resolve<INavigationParameter>();
            navigationParameter.Parameter = Note;
            navigationParameter.ID = CurrLocationId;
            navigationParameter.MessageString = Message;
            await navigationSVC.Close(this);

            SACCommonUtility.Instance.DismisProgressBar();

        }
        #endregion

        protected override void DoBackButtonCommand()
        {
            RemoveNavigationMessage();
            base.DoBackButtonCommand();
        }
    }
}
