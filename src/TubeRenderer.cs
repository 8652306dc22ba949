/*
 * Builds a tube mesh that follows a cable's nodes. While the cable is not stopped, LateUpdate
 * matches actualVerticles to the node count, turns the end objects and calls drawTube. drawTube
 * rebuilds the mesh when the screen positions of the first and last nodes have moved more than
 * movePixelsForRebuild pixels in total, or when maxRebuildTime has passed since lastRebuildTime.
 * SmoothLine fits one AnimationCurve per axis through the nodes and adds interpolated points
 * between them. drawTube then places a ring of crossSegments points around each point and joins
 * neighbouring rings with quads.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Rendering;
using System;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class TubeRenderer : MonoBehaviour {

	public Material material;
	/// <summary>
	/// Mirrors the cable's node count; at 1 or less the renderer is hidden and no mesh is built.
	/// </summary>
	public int actualVerticles = 2;

	public int crossSegments = 3;
	public int movePixelsForRebuild = 6;
	public float maxRebuildTime = 0.1f;
	public float width = 0.09f;
	/// <summary>
	/// Number of steps per node span: extraMeshVertex - 1 interpolated points are inserted per
	/// span, and the value also divides the UV v coordinate.
	/// </summary>
	public int extraMeshVertex = 3;
	List<Vector3> lineSegments = new List<Vector3>();
	private Vector3[] crossPoints;
	/// <summary>
	/// Starting at 0 forces crossPoints to be built on the first rebuild.
	/// </summary>
	private int lastCrossSegments = 0;
	private Vector3 lastCameraPosition1;
	private Vector3 lastCameraPosition2;
	private float lastRebuildTime;
	#region Start
	void Reset()
	{
		actualVerticles = 2;

	}
	void Start()
	{
		gameObject.GetComponent<MeshRenderer>().material = material;
		// Start falls back to Camera.main; drawTube falls back to GameController.WorldCamera if it
		// is still unset.
		if (!this.cameraRef)
		{
			cameraRef = Camera.main;
		}
		drawTube();
	}
	public CableSystemFreeze cable;
	public Camera cameraRef;

	public void changeMaterial(Material newMat)
	{
		material = newMat;
		gameObject.GetComponent<MeshRenderer>().material = material;
		drawTube();
	}

	/// <summary>
	/// Swaps the material without rebuilding the mesh.
	/// </summary>
	public void changeMaterialWithoutRefresh(Material newMat)
	{
		material = newMat;
		gameObject.GetComponent<MeshRenderer>().material = material;
	}

	#endregion

	#region Methods
	public void rotationAndDrawing()
	{
		if (cable.ObjectInsideEnd != null)
		{
		
			if (!cable.freezeRotationEnd)
			{
				// Points the end object along the direction from the second-to-last node to it, so
				// it continues the cable's last span.
				cable.ObjectInsideEnd.transform.rotation = Quaternion.LookRotation(cable.ObjectInsideEnd.transform.position - cable.CableNodes[cable.NumberOfNodes - 2].transform.position);
			}
			else
			{
				// When frozen, the last node gets a fixed rotation and the object takes its
				// parent's rotation through an identity local rotation.
				cable.CableNodes[cable.NumberOfNodes - 1].transform.rotation = cable.freezeRotationEndValue;
				cable.ObjectInsideEnd.transform.localRotation = Quaternion.identity;
			}
		}
		if (cable.ObjectInsideStart != null)
		{
			
			if (!cable.freezeRotationStart)
			{
				cable.ObjectInsideStart.transform.rotation = Quaternion.LookRotation(cable.ObjectInsideStart.transform.position - cable.CableNodes[1].transform.position);
			}
			else
			{
				cable.CableNodes[0].transform.rotation = cable.freezeRotationStartValue;
				cable.ObjectInsideStart.transform.localRotation = Quaternion.identity;
			}
		}
		drawTube();
	}

	public void methodInsideOnWillRender()
	{
		int difference;
		int index;
		if (actualVerticles < cable.CableNodes.Count)
		{

			// Both loops step actualVerticles one at a time until it equals CableNodes.Count.
			difference = cable.CableNodes.Count - actualVerticles;
			for (index = 0; index < difference; index++)
			{
				actualVerticles++;

			}

		}
		else if (actualVerticles > cable.CableNodes.Count)
		{


			difference = actualVerticles - cable.CableNodes.Count;
			for (index = 0; index < difference; index++)
			{
				actualVerticles--;
			}
		}
		rotationAndDrawing();
	}
	public void LateUpdate()
	{
		// Nothing is updated or redrawn while the cable is stopped.
		if (!cable.IsStoped)
		{
			methodInsideOnWillRender();
		}
	}
	[ContextMenu("draw")]
	public void drawTube()
	{
		if (!this.cameraRef)
		{
			cameraRef = GameController.WorldCamera;
		}
		if (actualVerticles <= 1)
		{

			GetComponent<Renderer>().enabled = false;
			return;
		}
		else
		{
			GetComponent<Renderer>().enabled = true;
		}

		bool rebuildForScreenMove = false;

		// check to see if we need to generate a new mesh because of 
		// movement relative to the screen (camera angle)
		if (actualVerticles > 1)
		{
			Vector3 cameraPoint1 = cameraRef.WorldToScreenPoint(cable.CableNodes[0].LocalPosition);
			lastCameraPosition1.z = 0;

			Vector3 cameraPoint2 = cameraRef.WorldToScreenPoint(cable.CableNodes[actualVerticles - 1].LocalPosition);
			lastCameraPosition2.z = 0;
			// For example, with the default threshold of 6, end points moving 4 and 3 pixels (7 in
			// total) trigger a rebuild.
			if (
				(lastCameraPosition1 - cameraPoint1).magnitude + (lastCameraPosition2 - cameraPoint2).magnitude >
				movePixelsForRebuild
				|| Time.time - lastRebuildTime > maxRebuildTime
				)
			{
				rebuildForScreenMove = true;
				lastCameraPosition1 = cameraPoint1;
				lastCameraPosition2 = cameraPoint2;
			}
		}

		if (rebuildForScreenMove)
		{
			// draw the actual object
			if (crossSegments != lastCrossSegments)
			{
				crossPoints = new Vector3[crossSegments];
				// The ring's first and last points coincide, which gives the UV seam; with the
				// default of 3 the step is PI, so the ring has only two distinct points.
				float stepRotation = Mathf.PI * 2.0f / (crossSegments - 1);
				for (int i = 0; i < crossSegments; i++)
				{
					crossPoints[i] = new Vector3(Mathf.Cos(stepRotation * i - 2), Mathf.Sin(stepRotation * i - 2), 0);
				}
				lastCrossSegments = crossSegments;
			}

			// make a smooth line
			Vector3[] segments = SmoothLine();

			// generate the mesh
			Vector3[] vertices = new Vector3[segments.Length * crossSegments];
			Vector2[] uvs = new Vector2[segments.Length * crossSegments]; // u = around, v = along 
			int[] triangles = new int[segments.Length * (crossSegments - 1) * 6];
			int[] lastRingVertIndex = new int[crossSegments];
			int[] ringVertIndex = new int[crossSegments];
			Quaternion q = Quaternion.identity;

			for (int s = 0; s < segments.Length; s++)
			{
				// The end rings use a one-sided direction and interior rings use the central
				// difference of their neighbours; this needs at least two segments.
				if (s == 0)
				{
					q = Quaternion.FromToRotation(Vector3.forward, segments[s + 1] - segments[s]);
				}
				else if (s >= segments.Length - 1)
				{
					q = Quaternion.FromToRotation(Vector3.forward, segments[s] - segments[s - 1]);
				}
				else
				{
					q = Quaternion.FromToRotation(Vector3.forward, segments[s + 1] - segments[s - 1]);
				}
				// && binds tighter than ||. Within 18 samples of a frozen end the full rotation
				// including roll is kept; elsewhere roll is set to 0.
				if (s < 18 && cable.freezeRotationStart || s >= segments.Length - 18 && cable.freezeRotationEnd)
				{
					q = Quaternion.Euler(q.eulerAngles.x, q.eulerAngles.y, q.eulerAngles.z);
				}
				else
				{
					q = Quaternion.Euler(q.eulerAngles.x, q.eulerAngles.y, 0);
				}

				if (s == 0)
				{
					// The first ring's v is the negative ratio of the first sample gap to
					// cable.SegmentLength.
					float percent = (((segments[s] - segments[s + 1]).magnitude / cable.SegmentLength));

					for (int i = 0; i < crossSegments; i++)
					{

						int currPos = s * crossSegments + i;
						vertices[currPos] = segments[s] + (q * crossPoints[i]) * width;
						uvs[currPos] = new Vector2(i / (float)(crossSegments - 1), -percent);
						lastRingVertIndex[i] = ringVertIndex[i];
						ringVertIndex[i] = s * crossSegments + i;
					}
				}
				else if (s == segments.Length - 1)
				{
					float percent = (((segments[s] - segments[s - 1]).magnitude / cable.SegmentLength));

					for (int i = 0; i < crossSegments; i++)
					{
						int currPos = s * crossSegments + i;
						vertices[currPos] = segments[s] + (q * crossPoints[i]) * width;
						// The last ring continues the interior spacing from s - 1 and adds its own
						// gap ratio.
						uvs[currPos] = new Vector2(i / (float)(crossSegments - 1), (s - 1) / (float)extraMeshVertex + percent);
						lastRingVertIndex[i] = ringVertIndex[i];
						ringVertIndex[i] = s * crossSegments + i;
					}
				}
				else
				{


					for (int i = 0; i < crossSegments; i++)
					{
						int currPos = s * crossSegments + i;
						vertices[currPos] = segments[s] + (q * crossPoints[i]) * width;
						// v grows by 1 per node span; with extraMeshVertex 3, sample s = 3 gets v
						// = 1.
						uvs[currPos] = new Vector2(i / (float)(crossSegments - 1), s / (float)extraMeshVertex);
						lastRingVertIndex[i] = ringVertIndex[i];
						ringVertIndex[i] = s * crossSegments + i;
					}
				}
				if (s > 0)
				{
					for (int i = 0; i < crossSegments - 1; i++)
					{
						// Each quad uses 6 indices forming two triangles that share the edge
						// between slots +1 and +2.
						int currentQuad = (s * (crossSegments - 1) + i) * 6;
						triangles[currentQuad + 0] = lastRingVertIndex[i];
						// i + 1 never exceeds crossSegments - 1, so the modulo never wraps; the
						// coinciding end points close the ring.
						triangles[currentQuad + 1] = lastRingVertIndex[(i + 1) % crossSegments];
						triangles[currentQuad + 2] = ringVertIndex[i];
						triangles[currentQuad + 3] = triangles[currentQuad + 2];
						triangles[currentQuad + 4] = triangles[currentQuad + 1];
						triangles[currentQuad + 5] = ringVertIndex[(i + 1) % crossSegments];
					}
				}
			}


			Mesh ourMesh = GetComponent<MeshFilter>().mesh;
			if (!ourMesh)
			{
				ourMesh = new Mesh();
			}
			ourMesh.Clear();
			ourMesh.vertices = vertices;
			ourMesh.triangles = triangles;
			// Normals need the triangles, so they are computed after the triangles are assigned.
			ourMesh.RecalculateNormals();
			ourMesh.uv = uvs;
		}
	}


	public Vector3[] SmoothLine()
	{
		AnimationCurve curvex = new AnimationCurve();
		AnimationCurve curvey = new AnimationCurve();
		AnimationCurve curvez = new AnimationCurve();
		float tempK;
		// Each keyframe's time is the node index, so evaluating at i + fraction gives a point
		// between nodes i and i + 1.
		Keyframe[] tempKX = new Keyframe[cable.CableNodes.Count];
		Keyframe[] tempKY = new Keyframe[cable.CableNodes.Count];
		Keyframe[] tempKZ = new Keyframe[cable.CableNodes.Count];
		for (int i = 0; i < cable.CableNodes.Count; i++)
		{

			tempKX[i] = new Keyframe(i, cable.CableNodes[i].LocalPosition.x);
			tempKY[i] = new Keyframe(i, cable.CableNodes[i].LocalPosition.y);
			tempKZ[i] = new Keyframe(i, cable.CableNodes[i].LocalPosition.z);
		}
		curvex.keys = tempKX;
		curvey.keys = tempKY;
		curvez.keys = tempKZ;
		// If smoothing throws, the error is logged and the curves are still evaluated as they are.
		try
		{
			for (int i = 0; i < cable.CableNodes.Count; ++i)
			{
			
				curvex.SmoothTangents(i, 0);
				curvey.SmoothTangents(i, 0);
				curvez.SmoothTangents(i, 0);
			}
		}
		catch 
		{
			Debug.LogError("Broken Cable");
		}

		// clear the line segments
		lineSegments.Clear();
		// With extraMeshVertex 3, points are added at i + 1/3 and i + 2/3.
		float step = 1.0f / extraMeshVertex;
		for (int i = 0; i < cable.CableNodes.Count ; i++)
		{
			// draw the main segment
			lineSegments.Add(cable.CableNodes[i].LocalPosition);
			// The last node gets no inserts, so n nodes give (n - 1) * extraMeshVertex + 1 points;
			// for example, 4 nodes with extraMeshVertex 3 give 10 points.
			if (i + 1 < cable.CableNodes.Count)
			{
				tempK = i;
				for (int j = 1; j < extraMeshVertex; j++)
				{
					tempK = tempK + step;

					Vector3 p = new Vector3(curvex.Evaluate(tempK), curvey.Evaluate(tempK), curvez.Evaluate(tempK));
					lineSegments.Add(p);
				}
			}



		}
		return lineSegments.ToArray();
	}

	#endregion
}
