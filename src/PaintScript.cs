/*
 * Lets the player paint on the texture of an object tagged Paint and sends each stroke to the
 * other peers by RPC. A click stamps a filled circle at the hit pixel and puts the pen there. Each
 * held frame then runs DrawLine, which stamps circles from the pen's last spot toward the new hit.
 * The edits are uploaded with Apply every 0.05 seconds, until one second after the release or the
 * last remote update. Remote strokes use their own pen, so they leave the local one where it is.
 */
using UnityEngine;
using System.Collections;

public class PaintScript : MonoBehaviour {
	public Camera cam;
	private RaycastHit hit;
	public Color color1 = Color.cyan;
	/// <summary>
	/// Radius in pixels: a width of 5 covers about 11 pixels across.
	/// </summary>
	public int width = 5;
	
	private float radius = 100;
	private float theta_scale = 100;
	private float theta;
	private int x0;
	private int y0;
	// The pen position of a peer's stroke, kept apart from this peer's own.
	private int peerX0;
	private int peerY0;
	
	// For connected lines
	private int[] pos1;
	private int[] pos2;
	
	public Texture2D tex;
	// Use this for initialization
	void Start () {
		cam = GetComponent<Camera>();
		pos1 = new int[2];
		// -1 in the first slot marks that slot as empty.
		pos1[0] = -1;
		pos2 = new int[2];
		pos2[0] = -1;
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetMouseButtonDown(0)){
			if(Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit) && hit.transform.tag == "Paint"){
				StopCoroutine("DisUpdateTex");
				Renderer rend = hit.transform.GetComponent<Renderer>();
				MeshCollider meshCollider = hit.collider as MeshCollider;
				// The first texture hit is cached and used for all later drawing, including remote
				// strokes.
				if (tex == null){
					tex = rend.material.mainTexture as Texture2D;
				}
				Vector2 pixelUV = hit.textureCoord;
				// textureCoord runs from 0 to 1: on a 512-pixel texture, a UV of 0.25 lands on
				// pixel 128.
				pixelUV.x *= tex.width;
				pixelUV.y *= tex.height;
				x0 = (int)pixelUV.x;
				y0 = (int)pixelUV.y;
				Circle((int)pixelUV.x, (int)pixelUV.y, width, color1);
				// Only RGB is sent; the receiver rebuilds the color with Color(r, g, b), which
				// sets alpha to 1.
				GetComponent<NetworkView>().RPC("UpdateCircle", RPCMode.Others, (int)pixelUV.x, (int)pixelUV.y, width, new Vector3(color1.r, color1.g, color1.b));
				if(IsInvoking("UpdateTexture") == false){
					InvokeRepeating("UpdateTexture", 0.05f, 0.05f);
				}
			}
		}
		
		if(Input.GetMouseButton(0)){
			if(Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit) && hit.transform.tag == "Paint"){
				Renderer rend = hit.transform.GetComponent<Renderer>();
				MeshCollider meshCollider = hit.collider as MeshCollider;
				Texture2D tex2 = rend.material.mainTexture as Texture2D;
				Vector2 pixelUV2 = hit.textureCoord;
				pixelUV2.x *= tex2.width;
				pixelUV2.y *= tex2.height;
				
				// Within one frame both slots get the same hit, and it is drawn and the slots
				// reset at once. Each held frame therefore draws from the pen's last position to
				// the current hit.
				if(pos1[0] == -1){
					pos1[0] = (int)pixelUV2.x;
					pos1[1] = (int)pixelUV2.y;
				}
				if(pos1[0] != -1 && pos2[0] == -1){
					pos2[0] = (int)pixelUV2.x;
					pos2[1] = (int)pixelUV2.y;
				}
				if(pos1[0] != -1 && pos2[0] != -1){
					DrawLine(pos1[0], pos1[1], pos2[0], pos2[1], color1);
					GetComponent<NetworkView>().RPC("UpdateDrawLine", RPCMode.Others, pos1[0], pos1[1], pos2[0], pos2[1], new Vector3(color1.r, color1.g, color1.b));
					pos1[0] = -1;
					pos1[1] = -1;
					pos2[0] = -1;
					pos2[1] = -1;
				}
			}
		}
		if(Input.GetMouseButtonUp(0)){
			StopCoroutine("DisUpdateTex");
			StartCoroutine("DisUpdateTex", 1.0f);
		}
	}
	
	void DrawLine(int x1,int y1,int x2,int y2,Color col) {
		// Bresenham line from the last drawn point towards (x1, y1)
		int dy = y1 - y0;
		int dx = x1 - x0;
		int stepx, stepy;
		if (dy < 0){
			dy = -dy;
			stepy = -1;
		} else {
			stepy = 1;
		}
		if (dx < 0){
			dx = -dx;
			stepx = -1;
		} else {
			stepx = 1;
		}
		// Doubling keeps the error term whole. From (0,0) toward (4,2): dx is 8, dy is 4 and
		// fraction starts at 0. Circles land at (1,1), (2,1) and (3,2), and the pen stops at
		// (3,2), so the next segment starts there.
		dy <<= 1;
		dx <<= 1;
		float fraction = 0;
		// The longer axis steps each pass, and the loop ends within one pixel of the target. A pen
		// already that close draws nothing.
		if (dx > dy){
			fraction = dy - (dx >> 1);
			while(Mathf.Abs (x0 - x1) > 1){
				if(fraction >= 0){
					y0 += stepy;
					fraction -= dx;
				}
				x0 += stepx;
				fraction += dy;
				Circle(x0, y0, width, col);
			}
		} else {
			fraction = dx - (dy >> 1);
			while(Mathf.Abs (y0 - y1) > 1){
				if(fraction >= 0){
					x0 += stepx;
					fraction -= dy;
				}
				y0 += stepy;
				fraction += dx;
				Circle(x0, y0, width, col);
			}
		}
	}

	void Circle(int cx, int cy, int r, Color col) {
		for(int x = 0; x <= r; x++){
			// Each column offset x gets a half-height of ceil(sqrt(r² - x²)): with r = 5 and x = 3
			// that is 4. The four SetPixel calls mirror it into every quadrant.
			int length = (int)Mathf.Ceil(Mathf.Sqrt (r * r - x * x));
			for(int y = 0; y <= length; y++) {
				// circle function:  y = +/- sqrt(rˇ2 - xˇ2)
				int x1,x2,y1,y2;
				x1 = cx + x;
				x2 = cx - x;
				y1 = cy + y;
				y2 = cy - y;
				tex.SetPixel(x1, y1, col);
				tex.SetPixel(x2, y1, col);
				tex.SetPixel(x1, y2, col);
				tex.SetPixel(x2, y2, col);
			}
		}
	}

    void UpdateTexture() {
		if(tex != null){
			// SetPixel changes appear only after Apply uploads them, hence the repeated call while
			// painting goes on.
			tex.Apply();
		}
    }
	
	/// <summary>
	/// Restarting this after each release or remote update moves the end of uploads to one second
	/// after the latest activity.
	/// </summary>
	IEnumerator DisUpdateTex(float wait){
		yield return new WaitForSeconds(wait);
		CancelInvoke("UpdateTexture");
	}
	
	[RPC]
	void UpdateDrawLine(int pX1, int pY1, int pX2, int pY2, Vector3 clr){
		// Incoming coordinates are clamped to the texture size, and drawn, only once this peer has
		// a texture cached. DrawLine steps the peer's pen in place of this peer's own.
		if(tex != null){
			pX1 = Mathf.Clamp(pX1, 0, tex.width);
			pY1 = Mathf.Clamp(pY1, 0, tex.height);
			pX2 = Mathf.Clamp(pX2, 0, tex.width);
			pY2 = Mathf.Clamp(pY2, 0, tex.height);
			// The local pen is saved and restored around the draw, and the peer pen kept, so each
			// stroke goes on from its own last point.
			int ownX0 = x0;
			int ownY0 = y0;
			x0 = peerX0;
			y0 = peerY0;
			DrawLine(pX1, pY1, pX2, pY2, new Color(clr.x, clr.y, clr.z));
			peerX0 = x0;
			peerY0 = y0;
			x0 = ownX0;
			y0 = ownY0;
		}
		if(IsInvoking("UpdateTexture") == false){
			InvokeRepeating("UpdateTexture", 0.05f, 0.05f);
		}
		StopCoroutine("DisUpdateTex");
		StartCoroutine("DisUpdateTex", 1.0f);
	}
	[RPC]
	void UpdateCircle(int pX1, int pY1, int w, Vector3 clr){
		if(tex != null){
			pX1 = Mathf.Clamp(pX1, 0, tex.width);
			pY1 = Mathf.Clamp(pY1, 0, tex.height);
			// The radius is limited to the larger side of the texture.
			w = Mathf.Clamp(w, 0, Mathf.Max(tex.width, tex.height));
			Circle (pX1, pY1, w, new Color(clr.x, clr.y, clr.z));
		}
		// The remote stroke goes on from here, as the sender's pen does.
		peerX0 = pX1;
		peerY0 = pY1;
		if(IsInvoking("UpdateTexture") == false){
			InvokeRepeating("UpdateTexture", 0.05f, 0.05f);
		}
		StopCoroutine("DisUpdateTex");
		StartCoroutine("DisUpdateTex", 1.0f);
	}
}
