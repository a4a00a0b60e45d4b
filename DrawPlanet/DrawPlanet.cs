/*
 * Adds a window, toggled with Left Alt+2, for stamping saved foundation patterns onto the current
 * planet and for copying a square of existing foundation into a new stamp file. Stamps are
 * *.baseimg text files in the DysonSphereBluePrints folder under the game root, each holding one
 * semicolon list: side length, 16 palette colors as r;g;b in thousandths, then one palette index
 * per cell. Update turns a left click into a Confirm or CopyConfirm flag while the reform tool is
 * active. The Harmony prefix on UpdateRaycast resizes the tool's cursor to the stamp, and its
 * postfix consumes the flag to paint or record cells. While either mode is on, the game's own
 * ReformAction is skipped, and static fields carry the state between the plugin instance and the
 * patch classes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using BepInEx;
using HarmonyLib;

namespace DrawPlanet
{
	/// <summary>
	/// The plugin instance handles input and GUI, while the nested Harmony patch classes have no
	/// instance reference and read the static fields below.
	/// </summary>
	[BepInPlugin(GUID, NAME, VERSION)]
	[BepInProcess(GAME_PROCESS)]
	public class DrawPlanet : BaseUnityPlugin
	{
		public const string GUID = "cn.bradetra.dsp.DrawPlanet";
		public const string NAME = "DrawPlanet";
		public const string VERSION = "1.0.0";
		private const string GAME_PROCESS = "DSPGAME.exe";

		/// <summary>
		/// Screen height in pixels, used to turn Input.mousePosition, whose origin is bottom-left,
		/// into GUI coordinates, whose origin is top-left; it is refreshed on each OnGUI pass while
		/// the window shows.
		/// </summary>
		private int maxheight;
		private bool showwindow = false;//是否显示窗口界面
		public List<string> ImageNamelist = new List<string>();//图章名字列表
		private static bool temp = false;
		private static int brushSize = 10;//笔刷大小
		/// <summary>
		/// Palette index for each stamp cell, brushSize² entries in cursor order; ReadImage
		/// replaces it with an array sized to the loaded stamp, and the first 100 entries match the
		/// default brushSize of 10.
		/// </summary>
		private static int[] colortype=new int[100];//颜色种类
		/// <summary>
		/// Palette read from the selected stamp; InitColor copies it into the planet's custom
		/// colors and ReadImage paints it onto the swatch textures.
		/// </summary>
		private Color[] colorgroup = new Color[16];//地基颜色
		private static int copybrushsize = 10;//复制地基笔刷大小
		/// <summary>
		/// Colors recorded from the planet by the copy path in Postfix, one per cell of the
		/// copybrushsize square.
		/// </summary>
		private static int[] copycolortype;//复制地基颜色除累
		private static bool startdraw = false;//开始绘画
		private static bool Confirm = false;//鼠标确认笔刷位置
		private static bool CopyConfirm = false;//复制地基确认笔刷位置
		private static bool copybase = false;//复制地基
		private static string copyname = "新地基";//复制地基的图章的名字
		private Texture2D[] texture2Ds= new Texture2D[16];//显示颜色的组件
		//窗口
		private bool moving = false;
		private bool leftscaling = false, rightscaling = false, topscaling = false, bottomscaling = false;
		private string copybrushsizestr = "10";//复制地基笔刷大小文本输入参数，后面再转换为copybrushsize参数
		/// <summary>
		/// Window geometry in GUI coordinates; the start and mouse_start values record the window
		/// and cursor positions when a drag begins.
		/// </summary>
		private float window_start_x = 10f, window_start_y = 200f, mouse_start_x = 10f, mouse_start_y = 200f, window_x = 10f, window_y = 200f, window_width = 600, window_height = 400;
		private string pointimg = "当前无图";

		void Start()
		{
			// Applies every HarmonyPatch class in this assembly, which is how the two nested patch
			// classes take effect.
			new Harmony(GUID).PatchAll();
			maxheight = Screen.height;
			for (int i=0; i < 16; i++)
			{
				// 19-pixel swatches, one per palette slot, which ReadImage fills with colors.
				texture2Ds[i] = new Texture2D(19, 19);
			}
		}

		void Update()
		{
			if (Input.GetKey(KeyCode.LeftAlt)&& Input.GetKeyDown(KeyCode.Alpha2))//alt+2打开窗口界面
            {
				// The file list is rebuilt on every toggle, so new stamp files show when the
				// window is reopened.
				showwindow = !showwindow;
				RefreshImageName();
			}
			if (Input.GetKeyDown(KeyCode.F9))
            {
				temp = !temp;
            }
			//地基图章下面的内置检查
			//鼠标按下，且绘制被激活，则确定
			if (Input.GetMouseButtonDown(0) && startdraw==true && GameMain.mainPlayer != null && GameMain.mainPlayer.controller != null && GameMain.mainPlayer.controller.actionBuild.reformTool.active)
			{
				// A click is reported through this flag, and any frame without a new click clears
				// it again, so a held button does not keep painting.
				Confirm = true;
			}
            else
            {
				Confirm = false;
            }
			//复制地基确认
			if (Input.GetMouseButtonDown(0) && copybase == true && GameMain.mainPlayer != null && GameMain.mainPlayer.controller != null && GameMain.mainPlayer.controller.actionBuild.reformTool.active)
			{
				CopyConfirm = true;
			}
			else
			{
				CopyConfirm = false;
			}
		}
		void OnGUI()
		{
			//地基图章文件的加载界面，窗口初始化参数设置
			if (showwindow)
			{
				maxheight = Screen.height;
				// The rect is built before moveWindow and scaling_window update the geometry, so
				// their changes appear on the next GUI pass.
				Rect windowRect = new Rect(window_x, window_y, window_width, window_height);
				// Dragging is suspended while an edge resize is in progress, so the two don't both
				// write window_x and window_y.
				if ((leftscaling == false && rightscaling == false && topscaling == false) && bottomscaling == false)
				{
					moveWindow(ref window_x, ref window_y, ref window_start_x, ref window_start_y, ref moving, ref mouse_start_x, ref mouse_start_y, window_width);
				}
				scaling_window(window_width, window_height, ref window_x, ref window_y);
				GUI.Window(20210817, windowRect, DrawStampWindow, "地基图章");
			}
		}
		public void DrawStampWindow(int winId)
		{
			GUILayout.BeginArea(new Rect(10, 20, window_width, window_height));
			//当前选择地基图章显示
			GUI.Label(new Rect(0, 0, 100, 30), pointimg);
			// The toggle returns the new state, so comparing it with copybase detects a click;
			// turning copy on turns drawing off, so the two modes don't run together from this
			// window.
			if (GUI.Toggle(new Rect(220, 0, 80, 30), copybase, "复制地基") != copybase)//复制地基启动
			{
				copybase = !copybase;
				{
					if (copybase == true)//与启动画画的逻辑相悖，在功能上也相悖，但是为了防止多次框选地基，所以这里就这样设置，不会检查开启画笔功能
					{
						startdraw = false;//保证两开关功能互斥
					}
				}
			}

			copybrushsizestr = GUI.TextArea(new Rect(300, 0, 50, 30), copybrushsizestr);//复制地基笔刷大小输入
			copyname = GUI.TextArea(new Rect(350, 0, 100, 30), copyname);//复制地基名字
			// Non-digits are stripped and an empty result becomes "0", so only digits are parsed, and a
			// number too long for an int counts as too large. Values are capped at 160.
			copybrushsizestr = System.Text.RegularExpressions.Regex.Replace(copybrushsizestr, "[^0-9]", "");//检查长度或检查输入数字
			if (copybrushsizestr.Length == 0) copybrushsizestr = "0";//对输入信息进行检查
			if (!int.TryParse(copybrushsizestr, out copybrushsize)) copybrushsize = int.MaxValue;
			if (copybrushsize > 160)
			{
				copybrushsize = 160;//预防输入大小比最大笔刷还大
				copybrushsizestr = "160";
			}


			// Starting drawing turns copy mode off, mirroring the toggle above.
			if (GUI.Button(new Rect(0, 30, 150, 50), startdraw ? "暂停画画" : "启动画画"))//画画打开
			{
				startdraw = !startdraw;//开启画笔的检查
				if(startdraw==true)
                {
					copybase = false;//保证两开关功能互斥
				}
			}
			if (GUI.Button(new Rect(320, 30, 120, 50), "重置全部地基"))//还原地基底色
            {
				// Resets the foundation on every reform cell of the current planet to type 0.
				InitAllbase();
			}
			if (GUI.Button(new Rect(440, 30, 100, 50), "打开文件夹"))//开启文件夹
			{
				if (!Directory.Exists(Paths.GameRootPath + "/DysonSphereBluePrints"))
					Directory.CreateDirectory(Paths.GameRootPath + "/DysonSphereBluePrints");//检查文件夹是否存在
				System.Diagnostics.Process.Start("explorer.exe", Paths.GameRootPath + "\\DysonSphereBluePrints");
			}
			// Running y position for the stamp list; each entry takes 40 pixels, whether it shows
			// the button alone or two swatch rows of 20.
			int height = 80;
			for (int i = 0; i < ImageNamelist.Count; i += 1)
			{
				if (ImageNamelist[i].Length > 0)
				{

					String path = Paths.GameRootPath + "/DysonSphereBluePrints/" + ImageNamelist[i];
					// The label is the text before the first '.'; pointimg holds the whole name less
					// its extension, so two files sharing that prefix are still told apart.
					if (GUI.Button(new Rect(0, height, 150, 40), ImageNamelist[i].Split('.')[0]))//一个选择笔刷的按钮
					{
						// Clicking the stamp already in use clears the selection and stops
						// drawing.
						if (pointimg.Equals(Path.GetFileNameWithoutExtension(ImageNamelist[i])))//如果点中的是原本使用的文件，则取消使用
						{
							pointimg = "当前无图";
							startdraw = false;
						}
						else
						{
							// Selecting a stamp loads its data and pushes its palette onto the
							// planet, so its cells are painted with the stored colors.
							startdraw = true;//保证点中事件一定启动画笔
                            copybase = false;
							pointimg = Path.GetFileNameWithoutExtension(ImageNamelist[i]);
							ReadImage(path);
							InitColor();
						}
					}
					if (pointimg.Equals(Path.GetFileNameWithoutExtension(ImageNamelist[i])))//使得选中笔刷下面可以显示编辑的部分
					{
						// Swatches for the 16 palette slots: j picks the slot and k the column,
						// and k resets at j == 8 so slots 8 to 15 form a second row 20 pixels
						// lower.
						for (int j = 0,k=0; j < 16; j += 1,k+=1)
						{
							//第一行要刷新显示，记得在换行后另起一个初始点，即下列if判断条件
							if (j == 8) { height += 20; k = 0; }
							GUI.Button(new Rect(150 + 20 * k, height, 20, 20), texture2Ds[j], new GUIStyle());
						}
						height += 20;
                        // The save button sits beside the two swatch rows, its top 40 pixels above
                        // the advanced height.
                        if (GUI.Button(new Rect(320, height - 40, 120, 50), "保存颜色配置"))//保存功能按下键
                        {
							// Writes the planet's current palette with this stamp's cell indices,
							// then reloads the file so colorgroup and the swatches show the saved
							// colors.
							SaveColor(path);
							ReadImage(path);
						}
					}
					else {
						height += 40;
					}
				}
			}
			GUILayout.EndArea();

		}

		private void SaveColor(string path)//积木颜色保存
        {
			if (GameMain.localPlanet == null || GameMain.localPlanet.factory == null) return;//不在星球上时没有星球颜色可存
			string msg;
			// Builds the layout ReadImage parses: side, then 48 color components, then one index
			// per cell. Components are truncated thousandths, so r = 0.4567 is written as 456.
			msg = brushSize.ToString() + ";";
			for (int i=0;i<16;i+=1)
            {
				msg += ((int)(GameMain.localPlanet.factory.platformSystem.reformCustomColors[i].r * 1000)).ToString() + ";";
				msg += ((int)(GameMain.localPlanet.factory.platformSystem.reformCustomColors[i].g * 1000)).ToString() + ";";
				msg += ((int)(GameMain.localPlanet.factory.platformSystem.reformCustomColors[i].b * 1000)).ToString() + ";";
			}
			// Only brushSize² indices are written, so colortype must hold at least that many;
			// after ReadImage it holds exactly that many.
			for (int i=0;i< brushSize* brushSize;i+=1)
            {
				msg += colortype[i].ToString() + ";";
			}
			StreamWriter sw = new StreamWriter(path);
			sw.WriteLine(msg);
			sw.Close();
		}
		
		public void InitAllbase()//替换地基
		{
			if (GameMain.localPlanet != null && GameMain.localPlanet.factory != null)//检查是否在一颗星球中，而非仍在太阳系
			{
				if(GameMain.localPlanet.factory.platformSystem != null )
                {
					// Every index of reformData is reset, so the number of SetReformType calls
					// equals that array's length.
					byte[] platformdata = GameMain.localPlanet.factory.platformSystem.reformData;
					Debug.Log(platformdata.Length);
					for (int i = 0; i < platformdata.Length; i += 1)
						GameMain.localPlanet.factory.platformSystem.SetReformType(i, 0);
				}
				
			}
		}
		public void InitColor()//还原积木颜色
		{
			if (GameMain.localPlanet == null || GameMain.localPlanet.factory == null) return;//不在星球上时没有调色板
			for (int i=0;i<16;i+=1)
            {
				// All 16 custom slots of the planet palette are overwritten, and the color texture
				// is then rebuilt from them.
				GameMain.localPlanet.factory.platformSystem.reformCustomColors[i] = colorgroup[i];
			}
			GameMain.localPlanet.factory.platformSystem.RefreshColorsTexture();//刷新颜色贴图
		}

		public void RefreshImageName()//刷新文件列表
		{
			// Only names of .baseimg files are kept; a missing folder is created and leaves the
			// list empty.
			ImageNamelist.Clear();
			DirectoryInfo folder = new DirectoryInfo(Paths.GameRootPath + "/DysonSphereBluePrints");
			if (folder.Exists)
			{

				foreach (FileInfo file in folder.GetFiles("*.baseimg")) {

					ImageNamelist.Add(file.Name);
				}
			}
			else { folder.Create(); }
		}
		/// <summary>
		/// Drags the window by its title strip: while the button is held, the window follows the
		/// cursor's offset from where the drag began. Starting at window x 10 with the mouse at 50,
		/// a move to 80 puts x at 40.
		/// </summary>
		public void moveWindow(ref float x, ref float y, ref float start_x, ref float start_y, ref bool movewindow, ref float mouse_start_x, ref float mouse_start_y, float width)//大窗口的移动，点击20高的部分进行移动
		{
			//只设置了y轴以上20的部分可以移动窗口
			var mouse = Input.mousePosition;
			// Mouse y is flipped with the screen height read this frame, because GUI rects count
			// from the top. Only the top 20-pixel strip of the window starts a drag.
			if (mouse.x > x && mouse.x < x + width && maxheight - mouse.y > y && maxheight - mouse.y < y + 20)
			{
				
				if (Input.GetMouseButton(0))
				{
					// The start positions are captured only on the first held frame, so later
					// frames measure the whole drag from there.
					if (movewindow == false) { start_x = x; start_y = y; mouse_start_x = mouse.x; mouse_start_y = maxheight - mouse.y; };
					movewindow = true;
					x = start_x + mouse.x - mouse_start_x;
					y = start_y + (maxheight - mouse.y) - mouse_start_y;
				}
				else
				{
					movewindow = false; mouse_start_x = x; mouse_start_y = y;
				}
			}
			else
			if (movewindow == true)
			{
				movewindow = false;
				//移动到窗口外并且离开界面，此时将窗口固定在最后的位置
				x = start_x + mouse.x - mouse_start_x;
				y = start_y + (maxheight - mouse.y) - mouse_start_y;
			}


		}
		/// <summary>
		/// Resizes the window from an edge grabbed within 10 pixels. Once an edge is grabbed, its
		/// flag keeps the resize going even after the cursor leaves that band, until the button is
		/// released. width and height are local copies updated from the mouse.
		/// </summary>
		public void scaling_window(float width, float height, ref float x, ref float y)
        {
			var mouse = Input.mousePosition;
			if (Input.GetMouseButton(0))
            {
                if (mouse.x + 10 > x && mouse.x - 10 < x && maxheight - mouse.y >= y && maxheight - mouse.y <= y + height || leftscaling == true)
                {
                    // The left edge follows the mouse and width shrinks by the same amount,
                    // keeping the right edge fixed: x 100, width 600 and mouse at 120 give x 120,
                    // width 580.
                    width -= (mouse.x - x);
                    x = mouse.x;
                    leftscaling = true;
                    rightscaling = false;
                }
                if (mouse.x + 10 > x + width && mouse.x - 10 < x + width && maxheight - mouse.y >= y && maxheight - mouse.y <= y + height || rightscaling == true)
                {
                    // Equivalent to width = mouse.x - x, putting the right edge under the cursor.
                    width += (mouse.x - x - width);
                    rightscaling = true;
                    leftscaling = false;
                }
                if (maxheight - mouse.y + 10 > height + y && maxheight - mouse.y - 10 < height + y && mouse.x >= x && mouse.x <= x + width || bottomscaling == true)
                {
                    // Sets height so the bottom edge sits at the cursor's GUI y.
                    height += (maxheight - mouse.y - (y + height));
                    bottomscaling = true;
                }
                if (rightscaling == true || leftscaling == true)
                {
                    // The top edge is checked only while a left or right resize is active; it
                    // moves y to the cursor and shrinks height to keep the bottom fixed.
                    if (maxheight - mouse.y + 10 > y && maxheight - mouse.y - 10 < y && mouse.x >= x && mouse.x <= x + width || topscaling == true)
                    {
                        height -= (maxheight - mouse.y - y);
                        y = maxheight - mouse.y;
                        topscaling = true;
                    }
                }
            }
			// Releasing the button ends every resize.
			if (Input.GetMouseButtonUp(0))
            {
				rightscaling = false;
				leftscaling = false;
				bottomscaling = false;
				topscaling = false;
			}
			// width and height are copies passed by value, so they are written back to the fields
			// here.
			window_width = width;
			window_height = height;
		}

        /// <summary>
        /// Parses a stamp file into brushSize, colorgroup, the swatches and colortype; only the
        /// last line of the file is kept, split on ';'.
        /// </summary>
        private void ReadImage(String path)//读取图像，并把颜色的应用写进部件中
        {
			if (!Directory.Exists(Paths.GameRootPath + "/DysonSphereBluePrints"))
				Directory.CreateDirectory(Paths.GameRootPath + "/DysonSphereBluePrints");
			StreamReader sr= new StreamReader(path);
			string[] returnstr = new string[10];
			while (!sr.EndOfStream)
			{
				var returnString = sr.ReadLine();
				returnstr = returnString.Split(';');//得到带；的信息
			}
			sr.Close();
			// Field positions: 0 is the side, 1 to 48 are the 16 r;g;b triples in thousandths, and
			// 49 onward are the cells. For a side of 10, cells come from fields 49 to 148 into
			// colortype[0..99].
			brushSize = int.Parse(returnstr[0]);
			colortype = new int[brushSize * brushSize];
			for (int i=0;i<16;i+=1)
            {
				int r = int.Parse(returnstr[i * 3 + 1]);
				int g = int.Parse(returnstr[i * 3 + 2]);
				int b= int.Parse(returnstr[i * 3 + 3]);
				// Dividing by 1000 undoes the save scaling, so 500 becomes 0.5.
				colorgroup[i] = new Color(r/1000f, g / 1000f, b / 1000f);
			}
			for (int i=0;i< 16; i += 1)//16种颜色，每种都来可以来
            {
				for (int j = 0; j < 19;j+=1)
					for (int k = 0; k < 19; k += 1)
						texture2Ds[i].SetPixel(j,k, colorgroup[i]);
				// Apply uploads the SetPixel changes so the swatch buttons show the new color.
				texture2Ds[i].Apply();
			}
			//49之后是颜色种类
			for (int i = 49; i <= brushSize * brushSize + 48; i += 1)
			{
				colortype[i - 49] = int.Parse(returnstr[i]);
			}
		}
		/// <summary>
		/// Runs around the reform tool's raycast update, where the brush cursor arrays are used.
		/// </summary>
		[HarmonyPatch(typeof(BuildTool_Reform), "UpdateRaycast")]
		private class UpdateRaycastPatch
		{
			//类定义
			public static void Prefix(BuildTool_Reform __instance)//默认定义小地图，修改为选定的地图
			{
				// Replacing the cursor arrays with ones of brushSize² entries sizes the cursor to
				// the stamp, so each cursor cell pairs with one stamp cell in Postfix.
				if (startdraw == true)
				{
					int end = brushSize * brushSize;
					__instance.brushSize = brushSize;
					__instance.cursorIndices = new int[end];
					__instance.cursorPoints = new Vector3[end];
				}
				// In copy mode the copy size takes over the cursor; the window keeps the two modes
				// from being on together.
				if (copybase==true)
                {
					int end = copybrushsize * copybrushsize;
					__instance.brushSize = copybrushsize;
					__instance.cursorIndices = new int[end];
					__instance.cursorPoints = new Vector3[end];
				}
			}
			/// <summary>
			/// Acts once per confirmed click: it paints the loaded stamp, or in copy mode records
			/// the cells under the cursor into a new stamp file.
			/// </summary>
			public static void Postfix(BuildTool_Reform __instance)//对鼠标确认之后的地基画画，更改功能使得地基直接生成在目标
			{
				if (!Confirm && !copybase) return;
				if (__instance.factory == null) return;
				int end = __instance.brushSize * __instance.brushSize;
                if (!copybase)
                {
					bool quick = false;
					// Above a side of 50 the terrain flatten and the sand cost check are both
					// skipped. sandLeft stays 0, so the stamp is always placed.
					if (brushSize > 50) quick = true;
					int sandLeft = 0;
					if (!quick)
                    {
						// The flatten radius scales with the brush side; the sand this would cost
						// is compared with the player's sand, and if it falls short the stamp is
						// abandoned with Confirm cleared.
						float radius = 0.990946f * __instance.brushSize;
						int sandCost = __instance.factory.ComputeFlattenTerrainReform(__instance.cursorPoints, __instance.reformCenterPoint, radius, __instance.cursorPointCount, 3f, 1f);
						sandLeft = __instance.player.sandCount - sandCost;
					}
					if (sandLeft < 0)
					{
						Confirm = false;
						return;
					}
					if (!quick) __instance.factory.FlattenTerrainReform(__instance.reformCenterPoint, 0.990946f * __instance.brushSize, __instance.brushSize, __instance.buryVeins, 3f);
					// Cell i of the cursor receives the stamp's i-th palette index, and cursor
					// entries below zero are skipped.
					for (int i = 0; i < end; i++)
					{
						int index = __instance.cursorIndices[i];
						if (__instance.factory.platformSystem == null)
						{
							return;
						}
						if (index >= 0)
						{
							__instance.factory.platformSystem.SetReformType(index, __instance.brushType);
							__instance.factory.platformSystem.SetReformColor(index, colortype[i]);
						}
					}
					Confirm = false;
				}
                else
                {
					if (CopyConfirm==false) return;//必须先确认点选之后才能开始复制地基，否则取消
					// Cells whose cursor index is negative stay 0 in the copy.
					copycolortype = new int[end];
					for (int i=0;i<end;i+=1)
                    {
						int index = __instance.cursorIndices[i];
						//检查有没有加载上
						if (__instance.factory.platformSystem == null) return;
						if (index >= 0)
						{
							copycolortype[i] = __instance.factory.platformSystem.GetReformColor(index);
						}
					}
					string msg;
					msg = copybrushsize.ToString() + ";";
					//16种颜色
					//原地图的颜色不一定和地图颜色组(即限定16种颜色)一致，因此取地图颜色组和color种类得到真正的颜色模板(colorgroup[copycolortype])
					for (int i = 0; i < 16; i += 1)
					{
						// The planet's current palette is stored with the indices, so loading the
						// stamp later restores the same colors.
						msg += ((int)(GameMain.localPlanet.factory.platformSystem.reformCustomColors[i].r * 1000)).ToString() + ";";
						msg += ((int)(GameMain.localPlanet.factory.platformSystem.reformCustomColors[i].g * 1000)).ToString() + ";";
						msg += ((int)(GameMain.localPlanet.factory.platformSystem.reformCustomColors[i].b * 1000)).ToString() + ";";
					}
					for (int i = 0; i < copybrushsize * copybrushsize; i += 1)
					{
						msg += copycolortype[i].ToString() + ";";
					}
					// The file name is the text box's, less the characters a file name can't hold, so it
					// stays in the stamp folder. Saving with an existing name replaces that stamp.
					StreamWriter sw = new StreamWriter(Paths.GameRootPath + "/DysonSphereBluePrints/" + string.Concat(copyname.Split(Path.GetInvalidFileNameChars())) + ".baseimg");
					sw.WriteLine(msg);
					sw.Close();
					CopyConfirm = false;
				}

			}
		}
		//积木不会加载到地图去
		[HarmonyPatch(typeof(BuildTool_Reform), "ReformAction")]
		private class ReformActionPatch
		{
			/// <summary>
			/// Returning false makes Harmony skip the original ReformAction while drawing or
			/// copying, leaving placement to Postfix; otherwise the game's own action runs.
			/// </summary>
			public static bool Prefix(BuildTool_Reform __instance)
            {
				//检测启动复制地基
				return !(startdraw||copybase);
            }
		}

	}
}
