/*
 * Captures pointer strokes over its RectTransform, renders them with a LineRenderer and passes the
 * screen points to SurgeryManager to check. A press clears the previous stroke. In click
 * manipulation mode only that single point is verified; otherwise drags add points, and the
 * release thins long strokes and sends them through VerifyLine. Strokes are accepted only after
 * SetActive(true) and while an instrument is selected. DrawLine and DrawErrorLine show guide and
 * error lines from screen-space point lists, turning a one-point line into a circle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;

namespace UI
{
	public class LineRecorder : EventTrigger
	{
		[HideInInspector]
		public GameObject HelpLineBackgroundPrefab;

		private LineRenderer lineRenderer;
		/// <summary>
		/// Holds the first help line; further ones are prefab copies kept in helpLineGOList.
		/// </summary>
		private LineRenderer mainHelpLineRenderer;
		private LineRenderer helpLineRenderer;
		private RectTransform backgroundRectTransform;


		/// <summary>
		/// Screen-space points of the current stroke; null after a click-mode press, so drag and
		/// release are ignored.
		/// </summary>
		private List<Vector2> points;
		private List<Vector2> helpPoints;
		private List<GameObject> helpLineGOList;

		/// <summary>
		/// Number of vertices set on lineRenderer for the current stroke.
		/// </summary>
		private int count;
		private Camera mainCamera;
		private Rect drawArea;

		private bool isActive;
		private bool isHelpActive;

		private Vector2 prevDrawAreaSize;

		private void Awake()
		{
			lineRenderer = GetComponent<LineRenderer>();
			mainHelpLineRenderer = transform.Find("HelpLineBackground").gameObject.GetComponent<LineRenderer>();
			helpLineGOList = new List<GameObject>();
            
			mainCamera = Camera.main;
			SurgeryManager.Instance.SetLineRecorder(this);
			enabled = false;
			CalcDrawArea();
		}

		private void Start()
		{
			CalcDrawArea();
		}

		private void CalcDrawArea()
		{
			backgroundRectTransform = GetComponent<RectTransform>();
			// rect.position is the local lower-left corner; converted to screen space it becomes
			// the origin of drawArea, whose size is taken from the local rect size.
			var drawAreaCenter = Camera.main.WorldToScreenPoint(backgroundRectTransform.TransformPoint(backgroundRectTransform.rect.position.x,
                                                                                                         backgroundRectTransform.rect.position.y, 
                                                                                                         0
                                                                                                       ));
			drawArea = new Rect(drawAreaCenter, backgroundRectTransform.rect.size);
		
			// SurgeryManager receives the background RectTransform as its DrawArea.
			SurgeryManager.Instance.DrawArea = backgroundRectTransform;

			prevDrawAreaSize = backgroundRectTransform.sizeDelta;	
		}

		private void OnEnable()
		{
			SurgeryManager.Instance.SetLineRecorder(this);
			ErrorBackgroundController.Instance.Disable();
		}

		private void AddPoint(Vector3 point)
		{
			// Points outside drawArea are dropped from both the verification list and the rendered
			// line.
			if (!drawArea.Contains(point)) {
				return;
			}

			points.Add (point);
			// The renderer needs world coordinates, so the screen point is projected and pushed 99
			// units deeper.
			point = mainCamera.ScreenToWorldPoint (point);
			point += new Vector3 (0, 0, 99);
			lineRenderer.SetVertexCount (count + 1);
			lineRenderer.SetPosition (count, point);
			count++;
		}

		/// <summary>
		/// Keeps the first point, every fifth point from index 1, and the last; 31 points keep
		/// indices 0, 1, 6, 11, 16, 21, 26 and 30, eight in all.
		/// </summary>
		private void DispersePoints()
		{
			List<Vector2> newPoints = new List<Vector2> ();
			newPoints.Add (points.First ());
			for (int i = 1; i < points.Count - 1; i += 5) {
				newPoints.Add (points [i]);
			}		
			newPoints.Add (points.Last ());
			points.Clear ();
			points = newPoints;
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			if (!isActive || !SurgeryManager.Instance.IsInstrumentSelect) {
				return;
			}

			SurgeryManager.Instance.DisableTextHelp ();
			ErrorBackgroundController.Instance.Disable();
			// An error flash still pending would clear this new stroke, so it is stopped.
			StopAllCoroutines();
			SetLineColor(Color.blue);
			points = new List<Vector2>();
			count = 0;
			ClearLine();

			// Click mode verifies the press position alone and nulls points so OnDrag and
			// OnPointerUp do nothing.
			if (SurgeryManager.Instance.IsClickManipulation) {
				SurgeryManager.Instance.VerifyPoint(eventData.position);
				points = null;
				return;
			} 

			AddPoint (eventData.position);
		}

		public override void OnPointerUp(PointerEventData eventData)
		{
			if (!isActive || SurgeryManager.Instance.IsClickManipulation || !SurgeryManager.Instance.IsInstrumentSelect) {
				return;
			}

			if (points == null) {
				return;
			}

			// Strokes of more than 30 points are thinned before the release point is appended.
			if (points.Count > 30) 
			{
				DispersePoints ();
			}

			AddPoint (eventData.position);
			SurgeryManager.Instance.VerifyLine(points);
			SurgeryManager.Instance.EnableTextHelp ();
		}

		public override void OnDrag(PointerEventData eventData)
		{
			if (!isActive || SurgeryManager.Instance.IsClickManipulation || !SurgeryManager.Instance.IsInstrumentSelect) {
				return;
			}

			if (points == null) {
				return;
			}

			AddPoint (eventData.position);
        }

		private void SetLineColor(Color color)
		{
			// Colors go through the material's _TintColor property, so the material's shader must
			// expose it.
			lineRenderer.material.SetColor ("_TintColor", color);
		}

		private void SetHelpLineColor(Color color)
		{
			mainHelpLineRenderer.material.SetColor ("_TintColor", color);
		}

		private void SetHelpLineColor(Color color, LineRenderer renderer)
		{
			renderer.material.SetColor ("_TintColor", color);
		}

		/// <summary>
		/// Returns a closed circle outline of radius 0.25 around position: the upper half from left
		/// to right in steps of r/10, the lower half back, then the first point again.
		/// </summary>
		public List<Vector3> DrawPoint(Vector3 position)
		{
			var circleCenter = position;
			List<Vector3> positions = new List<Vector3>();
			float r = 0.25f;
			float r2 = r*r;
			float step = r/10.0f;
			float x = -r;
			while (x <= r) 
			{
				var y = Mathf.Sqrt (r2 - x * x);
				positions.Add(circleCenter + new Vector3(x, y, 0));
				x += step;
			}
			x = r;
			while (x >= -r) {
				float y = Mathf.Sqrt (r2 - x * x);
				positions.Add(circleCenter + new Vector3(x, -y, 0));
				x -= step;
			}

			positions.Add (positions[0]);

			return positions;
		}

		/// <summary>
		/// Fills a disk of radius 0.075 with vertical columns spaced r/5, each swept from bottom to
		/// top, so the line covers the area rather than tracing an outline.
		/// </summary>
		public List<Vector3> DrawSmallPoint(Vector3 position)
		{
			var circleCenter = position;
			List<Vector3> positions = new List<Vector3>();
			float r = 0.075f;
			float r2 = r*r;
			float step = r/5.0f;
			float x = -r;
			while (x <= r) 
			{
				float y = -Mathf.Sqrt (r2 - x * x);
				float yMax = -y;
				while (y <= yMax) {
					positions.Add(circleCenter + new Vector3(x, y, 0));
					y += step;
				}
				x += step;
			}
			positions.Add (positions[0]);
			return positions;
		}

		public void DrawErrorLine(List<List<Vector2>> lines)
		{
			StartCoroutine (DrawErrorLineAsync (lines));
		}

		public void DrawErrorLine()
		{
			SetLineColor(Colors.ErrorColor);
		}

		private IEnumerator<WaitForSeconds> DrawErrorLineAsync(List<List<Vector2>> lines)
		{
			// Every line overwrites the single lineRenderer, so the last one is what stays visible
			// during the one-second wait.
			foreach (var line in lines) {
				var PointsList = new List<Vector3> ();
				for (int i = 0; i < line.Count; i++) {
					var point = mainCamera.ScreenToWorldPoint (line [i]);
					point = new Vector3 (point.x, point.y, 99.9f);
					PointsList.Add (point);
				}

				if (PointsList.Count == 1) {
					PointsList = DrawSmallPoint (PointsList [0]);
				}

				SetLineColor(Colors.ErrorColor);
				lineRenderer.SetVertexCount (0);
				lineRenderer.SetVertexCount (PointsList.Count);
				lineRenderer.SetPositions (PointsList.ToArray ());
			}

			yield return new WaitForSeconds (1.0f);

			// Afterwards the line is cleared and the default drawing color is restored.
			lineRenderer.SetVertexCount (0);
			SetLineColor(Colors.LineDrawColor);
		}

		public void DrawLine(List<List<Vector2>> lines)
		{
			// Nothing is drawn unless SetHelpActive(true) was called.
			if (!isHelpActive) {
				return;
			}

			ErrorBackgroundController.Instance.Disable();

			// Only the user's stroke is cleared here; earlier help lines remain until
			// ClearHelpLine.
			ClearLine();
			SetHelpLineColor (Color.green);

			uint lineCount = 0;
			foreach (var line in lines) {
				var PointsList = new List<Vector3> ();
				for (int i = 0; i < line.Count; i++) {
					var point = mainCamera.ScreenToWorldPoint (line [i]);
					point = new Vector3 (point.x, point.y, 99.9f);
					PointsList.Add (point);
				}

				if (PointsList.Count == 1) {
					PointsList = DrawPoint (PointsList [0]);
				}

				// The first line uses the built-in renderer; each further one gets a new prefab
				// instance parented here and tracked for ClearHelpLine.
				if (lineCount > 0) {
					var helpLineGO = Instantiate (HelpLineBackgroundPrefab);
					helpLineGO.transform.parent = transform;
					helpLineRenderer = helpLineGO.GetComponent<LineRenderer> ();
					SetHelpLineColor (Color.green, helpLineRenderer);
					helpLineRenderer.SetVertexCount (PointsList.Count);
					helpLineRenderer.SetPositions (PointsList.ToArray ());
					helpLineGOList.Add (helpLineGO);
				}
                else {
					mainHelpLineRenderer.SetVertexCount (PointsList.Count);
					mainHelpLineRenderer.SetPositions (PointsList.ToArray ());
				}

				lineCount++;
			}
		}

		public void ClearLine()
		{
			// The null check keeps this call harmless before Awake has fetched the renderer.
			if (lineRenderer != null) {
				lineRenderer.SetVertexCount (0);
			}
		}

		public void ClearHelpLine()
		{
			foreach (var line in helpLineGOList) {
				Destroy (line);
			}
			helpLineGOList.Clear ();
			mainHelpLineRenderer.SetVertexCount (0);
		}
			
		public void SetActive (bool mode){
			isActive = mode;
		}

		public void SetHelpActive(bool mode){
			isHelpActive = mode;
		}
	}
}
