/*
 * Completes a main task (miniTaskNumber -1) or one numbered mini task when an object tagged Player
 * touches this GameObject. Completion state is stored in Controller. Start reads it and hides work
 * that is already done. Whether contact is detected by trigger or by collision follows
 * mainObject's collider. A mini task finishes its main task once mini tasks 1 through maxMiniTasks
 * are all recorded, which shows the task text, awards rewardValue and removes the minimap icon.
 */
using UnityEngine;

public class Task : MonoBehaviour {
	public GameObject particleEffect;
	public GameObject mainObject;

	public int taskNumber;
	public int miniTaskNumber;//if number is equal to -1, it's a main task, otherwise it's a mini task
	public int maxMiniTasks = 4;
	public int rewardValue = 1000;
	public string taskText;
	public AudioClip taskClip;
	public bool canPlaySound = true;

	bool isTriggered;

	void Start(){
		if (mainObject == null) {
			mainObject = gameObject;
		}
		//Used to determine if collision or trigger when movement is done.
		if( mainObject.GetComponent<BoxCollider>() ){
			// A BoxCollider is checked before a SphereCollider. With neither, isTriggered stays
			// false and only collision events count.
			isTriggered = mainObject.GetComponent<BoxCollider>().isTrigger;
		}else if( mainObject.GetComponent<SphereCollider>() ){
			isTriggered = mainObject.GetComponent<SphereCollider>().isTrigger;
		}

		//If task is completed, disable object.
		if (miniTaskNumber == -1 && Controller.IsTaskCompleted(taskNumber)) {
			particleEffect.gameObject.SetActive(false);
			HideMapIcon();
			GetComponent<Task>().enabled = false;
		}else if(Controller.IsMiniTaskCompleted(taskNumber, miniTaskNumber)){
			particleEffect.gameObject.SetActive(false);
			mainObject.SetActive(false);
			HideMapIcon();
		}
	}

	void OnTriggerEnter(Collider other){
		// Only the event kind matching mainObject's collider is acted on, so a contact is not
		// counted through both paths.
		if( isTriggered ){
			CheckCompletionTask(other.tag);
		}
	}

	void OnCollisionEnter( Collision other ){
		if( !isTriggered ){
			CheckCompletionTask(other.transform.tag);
		}
	}
	/// <summary>
	/// Completes the task.
	/// </summary>
	void CompleteTask(){
		// Controller completion state is what blocks a repeat: CheckCompletionTask tests
		// IsTaskCompleted before it gets here.
		Controller.CompleteTask(taskNumber);
		GameController.SharedController().ShowTaskText(taskText);
		Controller.UpdateCurrency(rewardValue);
		GameController.SharedController().UpdateData(rewardValue, Constants.EnemyType.kEnemyNone, Constants.ExtraType.kExtraNone);
		GetComponent<Task>().enabled = false;
		HideMapIcon();
	}

	void HideMapIcon(){
		if (GetComponent<bl_MiniMapItem> ()) {
			GetComponent<bl_MiniMapItem>().DestroyItem(true);
		}
	}

	void CheckCompletionTask( string tag ){
		if (tag.Equals ("Player")) {
			// The particle effect turns off on any Player contact, even when the task is already
			// finished.
			particleEffect.gameObject.SetActive(false);
			if(miniTaskNumber == -1){
				if (!Controller.IsTaskCompleted(taskNumber)) {//Main task
					if(canPlaySound){
						GameController.SharedController().soundManager.PlayTaskSound(taskClip);
					}
					CompleteTask();
				}
			}else{//Mini task
				if(!Controller.IsMiniTaskCompleted(taskNumber, miniTaskNumber) ){
					// The mini task is recorded before the loop below, so the one just completed
					// counts toward the total.
					Controller.CompleteMiniTask(taskNumber, miniTaskNumber);
					HideMapIcon();
					//Check if main task is completed
					bool allMiniTasksCompleted = true;
					// Checks mini tasks 1 through maxMiniTasks inclusive. For example, with
					// maxMiniTasks 4 and tasks 1, 2 and 4 already done, completing 3 makes every
					// check pass and calls CompleteTask. Numbers outside that range never count.
					for(int i=1; i<= maxMiniTasks; i++){
						if(!Controller.IsMiniTaskCompleted(taskNumber, i)){
							allMiniTasksCompleted = false;
							break;
						}
					}
					if(allMiniTasksCompleted){
						if(canPlaySound){
							GameController.SharedController().soundManager.PlayTaskSound(taskClip);
						}
						CompleteTask();
					}
				}
			}
		}
	}

	public void Activate(){
		print ("trying activating taskNumber= "+taskNumber+" completed= "+Controller.IsTaskCompleted(taskNumber));
		// Reactivates the GameObject only while the main task is unfinished.
		if (!Controller.IsTaskCompleted (taskNumber)) {
			gameObject.SetActive(true);
		}
	}
}
