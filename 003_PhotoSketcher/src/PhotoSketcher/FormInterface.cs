/*
 * Defines the contract for a form that exposes its main image, Form object, layout, state and file
 * dialog.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PhotoSketcher
{
	public interface FormInterface
	{
		Image  MainImage { get; set;}
		Form FormObject { get; }
		void SetFormLayout();
		void SetFormState(bool ForceLayerUpdate);
		bool OpenFileActionsDialog(bool BeforeExit);
	}
}
